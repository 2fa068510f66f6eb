/// <summary>
/// What other players can see of a player.
/// </summary>
public class PublicPlayerData {
    public string playerId;
    public Avatar avatar = new Avatar();
    public TierID leaderboardTier;
    public long timestamp;
}
