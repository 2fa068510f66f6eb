public enum RewardType {
    none,
    addToCloth,
    addToGems,
    multiplyCoins,
    multiplyPrestigeLikes
}
