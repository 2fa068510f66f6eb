using Big;

/// <summary>
/// What the player gets: a type, an amount, and for cloth the cloth id.
/// </summary>
public class Reward {
    public RewardType Type;
    public BigDouble Amount;
    public string Parameter;

    public Reward(RewardType type, BigDouble amount, string parameter = null) {
        Type = type;
        Amount = amount;
        Parameter = parameter;
    }
}
