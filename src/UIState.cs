using UniRx;

/// <summary>
/// Which menu is open, and the UI's event streams.
/// </summary>
public class UIState {
    public ReactiveProperty<Menu> MenuOpen = new ReactiveProperty<Menu>(Menu.None);

    /// <summary>
    /// The last parent menu opened; other menus open over it and leave it as it is.
    /// </summary>
    public ReadOnlyReactiveProperty<Menu> ParentMenuOpen;

    public ReactiveProperty<UILevelState> LevelState = new ReactiveProperty<UILevelState>(UILevelState.LEVEL);
    public Subject<NotificationBanner> Notifications = new Subject<NotificationBanner>();
    public Subject<ParticleEventType> ParticleEvent = new Subject<ParticleEventType>();

    public UIState() {
        ParentMenuOpen = MenuOpen.Where(MenuExt.isParentMenu).ToReadOnlyReactiveProperty();
    }

    public void OpenMenu(Menu menu) {
        MenuOpen.Value = menu;
    }
}
