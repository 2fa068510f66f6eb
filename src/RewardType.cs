/// <summary>
/// Names the kinds of reward, from none to additions and multipliers.
/// </summary>
public enum RewardType {
    none,
    addToCoins,
    addToCloth,
    addToGems,
    multiplyCoins,
    multiplyPrestigeLikes
}
