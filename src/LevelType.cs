/// <summary>
/// Whether a level is a regular stage or a boss stage.
/// </summary>
public enum LevelType {
    level,
    boss
}
