/*
 * Applies a reward to the player's profile according to its type, then publishes it with its
 * source on RewardGiven.
 */
using UniRx;
using Zenject;

/// <summary>
/// Gives rewards to the player and tells of each one given.
/// </summary>
public class RewardService {
    public class Given {
        public Reward Reward;
        public IncomeType Source;
    }

    [Inject] private PlayerData player;
    [Inject] private GameSettings settings;

    public Subject<Given> RewardGiven = new Subject<Given>();

    public void Give(Reward reward, IncomeType source) {
        switch (reward.Type) {
            case RewardType.addToCoins:
                player.Coins.Value += reward.Amount;
                break;
            case RewardType.addToCloth:
                player.OwnedItems.Add(reward.Parameter);
                break;
            case RewardType.addToGems:
                // Gems are whole numbers: the amount is truncated to a long.
                player.Gems.Value += (long)reward.Amount.ToDouble();
                break;
            case RewardType.multiplyCoins:
                // The balance grows to Amount times itself plus GoalMinCoins: 200 coins with
                // Amount 3 becomes 600 + GoalMinCoins.
                player.Coins.Value += player.Coins.Value * (reward.Amount - 1) + settings.GoalMinCoins;
                break;
            case RewardType.multiplyPrestigeLikes:
                player.PrestigeLikes.Value += player.PrestigeLikes.Value * (reward.Amount - 1) + settings.GoalMinLikes;
                break;
        }
        // Published after the change and for every type, even one that no case handles.
        RewardGiven.OnNext(new Given { Reward = reward, Source = source });
    }
}
