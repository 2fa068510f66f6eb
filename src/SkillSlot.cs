/// <summary>
/// The four tap skills, in the order of GameSettings.SkillUnlockLevels.
/// </summary>
public enum SkillSlot {
    SHINE,
    METEOR,
    FREEZELEVEL,
    FREEZETIME
}
