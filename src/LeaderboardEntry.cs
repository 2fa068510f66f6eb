/// <summary>
/// One row of a leaderboard: who, at which zero-based position, with how many followers.
/// </summary>
public class LeaderboardEntry {
    public string PlayerId;
    public string DisplayName;
    public int Position;
    public int StatValue;
}
