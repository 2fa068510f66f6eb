/// <summary>
/// The menus and screens that can be open; None is the game view.
/// </summary>
public enum Menu {
    None,
    Agents,
    StorySequence,
    Wardrobe,
    BundleOffer,
    LeaderboardAvatar,
    BossInit,
    BossActive,
    BossSkip,
    BossComplete,
    BossLevelFail
}
