using UniRx;

/// <summary>
/// The player's place in the level progression.
/// </summary>
public class Level {
    public LongReactiveProperty LevelNumber = new LongReactiveProperty(1L);
    public BoolReactiveProperty BossLevelAvailable = new BoolReactiveProperty(false);
}
