/// <summary>
/// The fame tiers of the follower leaderboard, lowest first.
/// </summary>
public enum TierID {
    Newcomer,
    Streamer,
    Influencer,
    Celebrity,
    Superstar,
    Legend
}
