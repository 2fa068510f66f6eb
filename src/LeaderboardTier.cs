/// <summary>
/// A fame tier and the followers it takes.
/// </summary>
public class LeaderboardTier {
    public TierID Id;
    public int MinFollowers;

    public LeaderboardTier(TierID id, int minFollowers) {
        Id = id;
        MinFollowers = minFollowers;
    }
}
