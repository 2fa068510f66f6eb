using System;
using Big;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// Runs the level progression: likes fill the current stage, a full stage completes with a coin
/// reward and moves on to the next level, and a boss level waits for its fight.
/// </summary>
public class LevelRunner : IInitializable {
    [Inject] private PlayerData player;
    [Inject] private GameSettings settings;
    [Inject] private UIState uiState;
    [Inject] private RewardService rewards;

    public const float STAGE_TO_STAGE_SECONDS = 1f;

    public LevelDatas LevelDatas;

    /// <summary>
    /// Follows player.Level.LevelNumber. A regular level's stage is active at once; a boss level's
    /// stage only when its fight opens.
    /// </summary>
    public ReactiveProperty<LevelData> CurrentData;
    public BoolReactiveProperty StageActivated = new BoolReactiveProperty(true);
    public BoolReactiveProperty BypassStarChallenge = new BoolReactiveProperty(false);
    public BoolReactiveProperty LeftBossFight = new BoolReactiveProperty(false);

    /// <summary>
    /// Emits on each completed stage; true for a boss stage.
    /// </summary>
    public Subject<bool> CompletedStage = new Subject<bool>();
    public Subject<Pair<LevelData>> TriggeredStageTransitions = new Subject<Pair<LevelData>>();
    public IObservable<Pair<LevelData>> LastStageTransition;

    public GameObject[] StageProgressBlockingGameObjects = new GameObject[0];
    public Animator LikeBarController;

    [Inject]
    private void Init() {
        LevelDatas = new LevelDatas(settings);
        CurrentData = new ReactiveProperty<LevelData>(LevelDatas.Data(player.Level.LevelNumber.Value));
        LastStageTransition = CurrentData.Pairwise();
        // A stage is activated only once every listener has seen the level change, so nothing
        // still bound to the old level takes it for its own.
        player.Level.LevelNumber.Subscribe(number => {
            LevelData data = LevelDatas.Data(number);
            if (data.Type == LevelType.boss) {
                StageActivated.Value = false;
            }
            CurrentData.Value = data;
            if (data.Type == LevelType.level) {
                StageActivated.Value = true;
            }
        });
    }

    public void Initialize() {
        player.BufferedLikes
            .Where(likes => likes >= CurrentData.Value.LikesToCompleteStage && CanCompleteRegularStage())
            .Subscribe(_ => CompleteStage(false));

        CurrentData
            .Where(ld => ld.Type == LevelType.boss)
            .Subscribe(_ => {
                LeftBossFight.Value = false;
                uiState.LevelState.SetValueAndForceNotify(UILevelState.BOSS_LEVEL_INIT);
            });

        // The fight begins when its screen opens, with the likes counted from 0.
        uiState.MenuOpen
            .Where(m => m == Menu.BossActive && CurrentData.Value.Type == LevelType.boss && !StageActivated.Value)
            .Subscribe(_ => {
                player.BufferedLikes.Value = 0;
                StageActivated.Value = true;
            });
    }

    /// <summary>
    /// A regular stage completes by likes while it is active and nothing blocks it, unless a boss
    /// already met waits at the next level: that one is entered with the boss item's button.
    /// </summary>
    private bool CanCompleteRegularStage() {
        LevelData current = CurrentData.Value;
        return settings.LevelProgressionOn && StageActivated.Value && current.Type == LevelType.level
            && !Array.Exists(StageProgressBlockingGameObjects, g => g != null && g.activeInHierarchy)
            && !(player.Level.BossLevelAvailable.Value && LevelDatas.next(current.Level).Type == LevelType.boss);
    }

    public TimeSpan StageToStageInterval() {
        return TimeSpan.FromSeconds(STAGE_TO_STAGE_SECONDS);
    }

    /// <summary>
    /// Rewards the stage in coins, empties the bar and moves to the next level after the stage-to-stage interval.
    /// </summary>
    public void CompleteStage(bool boss) {
        LevelData completed = CurrentData.Value;
        StageActivated.Value = false;
        player.BufferedLikes.Value = 0;
        CompletedStage.OnNext(boss);
        if (LikeBarController != null) {
            LikeBarController.SetTrigger("StageComplete");
        }
        BigDouble coins = completed.LikesToCompleteStage * settings.CoinsPerLike * (boss ? settings.BossLevelCoinRewardMultiplier : 1f);
        rewards.Give(new Reward(RewardType.addToCoins, coins), boss ? IncomeType.BossCompleted : IncomeType.StageCompleted);

        Observable.Timer(StageToStageInterval()).Subscribe(_ => {
            TriggeredStageTransitions.OnNext(new Pair<LevelData>(completed, LevelDatas.next(completed.Level)));
            player.Level.LevelNumber.Value = completed.Level + 1;
        });
    }

    /// <summary>
    /// Enters the next boss level from the level before it.
    /// </summary>
    public void enterBossLevel() {
        if (CurrentData.Value.Type == LevelType.boss) return;
        long level = CurrentData.Value.Level;
        player.Level.LevelNumber.Value = level - level % GameSettings.BOSS_LEVEL_INTERVAL + GameSettings.BOSS_LEVEL_INTERVAL;
    }

    /// <summary>
    /// Leaves a boss level for the end of the level before it, with its bar full.
    /// </summary>
    public void goBackToEndOfPreviousLevelFromBoss() {
        LevelData previous = LevelDatas.Data(CurrentData.Value.Level - 1);
        player.BufferedLikes.Value = previous.LikesToCompleteStage;
        player.Level.LevelNumber.Value = previous.Level;
    }
}
