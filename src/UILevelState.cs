/// <summary>
/// Where the level flow stands for the UI; LEVEL is ordinary play.
/// </summary>
public enum UILevelState {
    LEVEL,
    BOSS_LEVEL_INIT,
    BOSS_LEVEL_SKIPPED,
    BOSS_LEVEL_FAILED
}
