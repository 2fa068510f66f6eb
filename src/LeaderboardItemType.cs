/// <summary>
/// How a leaderboard row is styled. The first three line up with positions 0 to 2.
/// </summary>
public enum LeaderboardItemType {
    FIRST,
    SECOND,
    THIRD,
    YOU,
    DEFAULT
}
