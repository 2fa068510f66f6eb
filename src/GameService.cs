using System;
using Big;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// The stream's running figures. Earnings per second come in as likes every frame.
/// </summary>
public class GameService : IInitializable {
    [Inject] private PlayerData player;

    private static readonly System.Random random = new System.Random();

    public BigDoubleReactiveProperty TotalEarningsPerSecond = new BigDoubleReactiveProperty(0);
    public BigDoubleReactiveProperty Viewers = new BigDoubleReactiveProperty(0);
    public BoolReactiveProperty WelcomeBackActive = new BoolReactiveProperty(false);

    public void Initialize() {
        Observable.EveryUpdate()
            .Where(_ => TotalEarningsPerSecond.Value > 0)
            .Subscribe(_ => AddLikes(TotalEarningsPerSecond.Value * Time.deltaTime));
    }

    public void AddLikes(BigDouble likes) {
        player.BufferedLikes.Value += likes;
        player.PrestigeLikes.Value += likes;
        player.LifetimeLikes.Value += likes;
    }

    /// <summary>
    /// A whole number from min up to, but not including, maxExclusive.
    /// </summary>
    public static int RandomNumber(int min, int maxExclusive) {
        return random.Next(min, maxExclusive);
    }

    public static double RandomDouble(double min, double max) {
        return min + random.NextDouble() * (max - min);
    }
}
