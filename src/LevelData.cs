using Big;

/// <summary>
/// One level of the progression: its number, its type and the likes its stage takes.
/// </summary>
public class LevelData {
    public long Level;
    public LevelType Type;
    public BigDouble LikesToCompleteStage;

    public LevelData(long level, LevelType type, BigDouble likesToCompleteStage) {
        Level = level;
        Type = type;
        LikesToCompleteStage = likesToCompleteStage;
    }
}
