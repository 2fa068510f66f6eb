/*
 * Loads the store's items from the tab-separated iapitems resource on Initialize, fills in their
 * prices a frame later and grants rewards on purchase. Items is static and replaced on each
 * Initialize. ProductDataFetched turns true after the prices are set, and IAPCompleted emits after
 * a paid purchase's rewards are given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Big;
using Core.Helpers;
using UniRx;
using Zenject;

/// <summary>
/// The store's items (from Resources/iapitems), their prices from the app store, and purchases.
/// </summary>
public class IAPService : IInitializable {
    [Inject] private RewardService rewards;

    public static Dictionary<string, IAPItem> Items = new Dictionary<string, IAPItem>();

    public BoolReactiveProperty ProductDataFetched = new BoolReactiveProperty(false);
    public Subject<IAPTransactionState> IAPCompleted = new Subject<IAPTransactionState>();

    public void Initialize() {
        // Column 1 names the main reward type, given with amount 1. Column 2 holds extras as
        // type:amount pairs split by semicolons, so "addToCoins:500" adds one coin reward of 500.
        // An unknown type, a bad amount or a repeated product id throws.
        Items = TSVParser.parser.parseResource("iapitems").Skip(1).Select(line => new IAPItem {
            ProductID = line.asString(0, line.toError<string>()),
            Reward = new Reward((RewardType)Enum.Parse(typeof(RewardType), line.asString(1, line.toError<string>())), 1),
            ExtraRewards = line.asString(2, _ => string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(r => r.Split(':'))
                .Select(r => new Reward((RewardType)Enum.Parse(typeof(RewardType), r[0]), double.Parse(r[1], System.Globalization.CultureInfo.InvariantCulture)))
                .ToList()
        }).ToDictionary(item => item.ProductID);

        // The store answers with its product data on the next frame.
        Observable.TimerFrame(1).Subscribe(_ => {
            foreach (IAPItem item in Items.Values) {
                string price;
                // A product the store has no price for gets null, which asDictionary leaves out.
                item.Price = AppStore.Prices.TryGetValue(item.ProductID, out price) ? price : null;
            }
            ProductDataFetched.Value = true;
        });
    }

    /// <summary>
    /// Asks the store; only a paid purchase grants the rewards and completes.
    /// </summary>
    public void BuyIAP(IAPItem item, string source) {
        AppStore.Purchase(item.ProductID, paid => {
            if (!paid) {
                return;
            }
            // The main reward is given first, then the extras in file order.
            foreach (Reward reward in item.ExtraRewards.Prepend(item.Reward)) {
                rewards.Give(reward, IncomeType.Purchase);
            }
            IAPCompleted.OnNext(new IAPTransactionState(item));
        });
    }
}
