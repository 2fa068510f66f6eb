/*
 * Shows the text of one offer entry: a fixed description, or a live reward figure that follows the
 * player's coins or prestige likes, scaled by the reward's multiplier. Setup must run before
 * anything shows, and each binding lasts as long as this component.
 */
using System;
using UnityEngine;
using UniRx;
using Big;
using UnityEngine.UI;

public class OfferResourceItem : MonoBehaviour
{
    [SerializeField] private Text DescText;

    private PlayerData player;
    private GameSettings settings;

    public void Setup(PlayerData pd, GameSettings gs, string desc, Reward reward = null)
    {
        this.player = pd;
        this.settings = gs;
     
        // A reward of any other type binds nothing and leaves DescText as it was; desc is used
        // only when reward is null.
        if (reward != null)
        {
            if (reward.Type == RewardType.multiplyCoins)
                bindCoinsToText(reward.Amount.ToFloat());
            else if (reward.Type == RewardType.multiplyPrestigeLikes)
                bindPrestigeLikesText(reward.Amount.ToFloat());
        }
        else
        {
            DescText.text = desc;
        }
    }

    private void bindCoinsToText(float multiplier)
    {
        // The shown value is the part the multiplier adds plus a floor: 1000 coins at multiplier 2
        // with GoalMinCoins 50 gives 1000*1+50 = 1050.
        player.Coins
            .Select(m => m*(multiplier-1) + settings.GoalMinCoins)
            .Select(reward => BigString.ToString(reward, 2))
            .DistinctUntilChanged()
            .SubscribeToText(DescText)
            .AddTo(this);
    }

    private void bindPrestigeLikesText(float multiplier)
    {
        player.PrestigeLikes
            .Select(p => p*(multiplier-1) + settings.GoalMinLikes)
            .Select(reward => BigString.ToString(reward, 2))
            .DistinctUntilChanged()
            .SubscribeToText(DescText)
            .AddTo(this);
    }
}
