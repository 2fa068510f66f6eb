using System;
using Big;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// Turns taps on the screen into likes, and tracks how intensely the player is tapping.
/// </summary>
public class TappingService : IInitializable {
    [Inject] private PlayerData player;
    [Inject] private GameSettings settings;
    [Inject] private GameService game;

    /// <summary>
    /// The intensity eases back by this much a second.
    /// </summary>
    private const float INTENSITY_EASE_PER_SECOND = 0.1f;

    public Subject<Unit> Taps = new Subject<Unit>();

    /// <summary>
    /// From 0 to 1: each tap raises it by TappingIntensityIncrement.
    /// </summary>
    public FloatReactiveProperty TappingIntensityCurve = new FloatReactiveProperty(0);

    /// <summary>
    /// The likes one tap brings: the tap investment's profit, at least MinimumLikesPerTap.
    /// </summary>
    public BigDouble AverageLikesFromTap {
        get {
            BigDouble profit = settings.TapBoostInitialProfit * player.TapInvestmentLevel.Value;
            return profit < settings.MinimumLikesPerTap ? settings.MinimumLikesPerTap : profit;
        }
    }

    public void Initialize() {
        Observable.EveryUpdate().Subscribe(_ => {
            for (int i = 0; i < Input.touchCount; i++) {
                Tap();
            }
            if (Input.touchCount == 0) {
                TappingIntensityCurve.Value = Mathf.Clamp01(TappingIntensityCurve.Value - INTENSITY_EASE_PER_SECOND * Time.deltaTime);
            }
        });
    }

    private void Tap() {
        game.AddLikes(AverageLikesFromTap);
        TappingIntensityCurve.Value = Mathf.Clamp01(TappingIntensityCurve.Value + settings.TappingIntensityIncrement);
        Taps.OnNext(Unit.Default);
    }
}
