/// <summary>
/// An entry of the level timeline.
/// </summary>
public interface LevelObject {
    LevelData GetLevel();
}
