public static class MenuExt {
    /// <summary>
    /// Parent menus are the views the others open over: the game view, agents, the story and the wardrobe.
    /// </summary>
    public static bool isParentMenu(Menu menu) {
        return menu == Menu.None || menu == Menu.Agents || menu == Menu.StorySequence || menu == Menu.Wardrobe;
    }
}
