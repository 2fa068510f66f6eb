/// <summary>
/// What every saved profile holds: its owner, when it was created and when it was last saved, in UTC
/// ticks (0 until the first save).
/// </summary>
public class BaseData {
    public string playerId = System.Guid.NewGuid().ToString("N");
    public long Created;
    public long LastSaved;

    public BaseData(long nowUtcTicks) {
        Created = nowUtcTicks;
    }
}
