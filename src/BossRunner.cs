using System;
using System.Linq;
using Big;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// Responsible for starting and ending boss levels
/// </summary>
public class BossRunner : IInitializable
{
    [Inject (Id = "Root")] public GameObject root;

    [Inject] LevelRunner levelRunner;
    [Inject] PlayerData player;
    [Inject] GameSettings settings;
    [Inject] SocialPlatformService socialPlatformService;
    [Inject] UIState uiState;
    [Inject] GameService game;
    [Inject] TappingService tappingService;

    public ReactiveProperty<LevelData> BossLevelData; // the level data for the current boss

    public ReactiveProperty<Avatar> CurrentBossAvatar = new ReactiveProperty<Avatar>(Observable.Never<Avatar>());
    public ReactiveDictionary<long, PublicPlayerData> LevelBosses = new ReactiveDictionary<long, PublicPlayerData>(); // the social platform profiles of the bosses that appear every 20 levels

    public FloatReactiveProperty BossTimer = new FloatReactiveProperty(0); // the timer counting down the current boss fight
    public ReactiveProperty<bool> BossLevelActive = new ReactiveProperty<bool>();// if currently a boss level is active

    public Subject<bool> PassedBoss = new Subject<bool>(); // if boss level has been passed
    public ReactiveProperty<BigDouble> BossLikesCollected = new ReactiveProperty<BigDouble>(0); // the amount of likes the player collected during this boss level

    public IObservable<LevelData> NextBossLevelData;  // the level data of the next boss level
    public IObservable<LevelData> NextNextBossLevelData; // the level data of the boss level after the next boss level
    public IObservable<bool> BossStarts; // event for when boss level starts.
    public IObservable<bool> BossEnds;  // event for when boss levels ends

    private bool m_passedBoss;
    private bool m_outOfTime;

    [Inject]
    void Init()
    {
        BossLevelData = levelRunner.CurrentData.Where(cd => cd.Type == LevelType.boss).ToReactiveProperty();
    }

    public void Initialize()
    {
        if (levelRunner.CurrentData.Value.Level % GameSettings.BOSS_LEVEL_INTERVAL == 0)
        {
            // at the start of the game the first levelBoss is set up
            LevelBosses[levelRunner.CurrentData.Value.Level] = socialPlatformService.GetNextBossByDifficulty(BossDifficulty.normal);
        }

        // Each level change re-arms on the next stage activation and Switch drops the older one,
        // so a second stage in the same level still resets the timer to the full duration for boss
        // levels and to 0 otherwise.
        levelRunner.CurrentData
            .Select(cd => levelRunner.StageActivated.Where(a => a).Select(_ => cd)) //switching observable for possibility of 2 stages in the same level (for making sure the boss timer is set up at every boss level)
            .Switch()
            .Subscribe(cd => BossTimer.Value = cd.Type == LevelType.boss ? settings.BossLevelDurationSeconds : 0)
            .AddTo(root);

        player.TutorialStep
            .Where(step => step >= (int)TutorialStep.FREETAP_1)
            .Take(1)
            .Subscribe(_ => bindNextLevelBosses()) // after the player reaches the first free tap step we bind the system to setup the bosses at every 20 levels
            .AddTo(root);

        // The timer is the single source of truth: any write that takes it to 0, whether by
        // countdown or by a win, ends the boss level.
        BossLevelActive = BossTimer.Select(t => t > 0).DistinctUntilChanged().ToReactiveProperty();
        // Mathf.Max clamps at 0 so a large frame delta cannot drive the timer negative; the tick
        // only runs while a boss level is active.
        Observable.EveryUpdate().Where(__ => BossLevelActive.Value)
            .Select(_ => Mathf.Max(0, BossTimer.Value - Time.deltaTime)) // counting down the BossTimer if a boss level is active
            .Subscribe(t => BossTimer.Value = t)
            .AddTo(root);

        BossStarts = BossLevelActive.Where(a => a); // boss starts when BossLevelActive goes true
        // Switch keeps only the false edge that follows the latest start, so an end is reported at
        // most once per boss fight.
        BossEnds = BossStarts.Select(_ => BossLevelActive.Where(b => !b)).Switch(); // boss ends when BossLevelActive goes false

        BossStarts
            .Subscribe(_ => player.Level.BossLevelAvailable.Value = true)
            .AddTo(root);

        // Each start opens a fresh stream of buffered likes that completes when that fight ends,
        // so likes from earlier fights or after time ran out are not counted.
        var collectsDuringBoss = BossStarts.SelectMany(_ => this.collectsDuringBoss());

        BossLikesCollected = collectsDuringBoss.ToReactiveProperty();
        // This reset is subscribed after the property is built from the same starts, so it runs
        // afterwards and leaves the count at 0 for the new fight.
        BossStarts
            .Subscribe(_ => BossLikesCollected.Value = 0) //setting boss levels collected likes to 0
            .AddTo(root);
        BossStarts
            .Subscribe(_ => { m_passedBoss = false; m_outOfTime = false; }) // setting boss levels panel states
            .AddTo(root);
        // The out-of-time flag blocks a late win once the fail path has run.
        collectsDuringBoss.Where(c => c >= BossLevelData.Value.LikesToCompleteStage).Where(_ => !m_outOfTime) // checking if boss levels req likes reached and its not out of time
            .Subscribe(_ =>
            {
                m_passedBoss = true;
                PassedBoss.OnNext(m_passedBoss);        // boss level is passed
                // Writing 0 ends the fight through BossLevelActive, which fires BossEnds; the pass
                // flag set just above keeps that end from counting as a failure.
                BossTimer.Value = 0;                    // turning of the BossTimer
            })
            .AddTo(root);
        // Only an end without a win is a failure, so a timer that ran out and a timer zeroed by a
        // win are told apart here.
        BossEnds.Where(_ => !m_passedBoss)
            .Subscribe(_ =>
            {
                m_outOfTime = true;
                PassedBoss.OnNext(false);               // boss level is failed
            })
            .AddTo(root);

        PassedBoss.Where(p => p)
            .Subscribe(_ => player.Level.BossLevelAvailable.Value = false) // if the boss was passed set that its not available anymore (will be available again when 20 levels passed)
            .AddTo(root);
        PassedBoss.Where(p => p)
            .Subscribe(_ =>
            {
                player.LifeTimeBossesBeat.Value++;
                // At most six avatars are kept for prestige; later wins still count in the
                // lifetime total but add no avatar.
                if (player.PrestigeBosses.Count < GameSettings.PRESTIGE_BOSS_REQ)
                {
                    player.PrestigeBosses.Add(CurrentBossAvatar.Value); // if the boss was passed the PrestigeBosses (that are used during the prestige) are accumulated
                }
                CurrentBossAvatar.Value = null; // current boss is nulled
            })
            .AddTo(root);
        PassedBoss.Where(p => p)
            .Subscribe(_ => levelRunner.CompleteStage(true)) // complete the stage if the boss was passed - this is new to the system. so levelRunner will know separately when a boss fight is passed
            .AddTo(root);
        // No failed panel is shown when the player left the fight on purpose.
        PassedBoss.Where(p => !p && !levelRunner.LeftBossFight.Value)
            .Subscribe(_ => uiState.LevelState.Value = UILevelState.BOSS_LEVEL_FAILED) // FAILED panel is shoved when boss level is failed
            .AddTo(root);
    }

    private void bindNextLevelBosses()
    {
        var nextBossLevel = levelRunner.CurrentData
            .Select(cd => (cd.Level - cd.Level % GameSettings.BOSS_LEVEL_INTERVAL + GameSettings.BOSS_LEVEL_INTERVAL)) // the closest next and not-beaten boss level
            .Distinct();

        // Distinct means each boss level's data is produced only once per run.
        NextBossLevelData = nextBossLevel
            .Select(lvl => levelRunner.LevelDatas.Data(lvl)); // the level data of the next boss level
        NextNextBossLevelData = NextBossLevelData
            .Delay(TimeSpan.FromSeconds(1)) // to be sure we dont change the NextNextBossLevelData too early.
            .Select(ld => levelRunner.LevelDatas.Data(ld.Level + GameSettings.BOSS_LEVEL_INTERVAL));

        // The first value sets up the next boss at once; after that only level 20 is handled
        // directly, and every later boss is set up one loop ahead through the next-next stream.
        NextBossLevelData.Take(1)// setting up the boss for the first loop of levels
            .Merge(
                NextBossLevelData.Skip(1).Where(ld => ld.Type == LevelType.boss && ld.Level == GameSettings.BOSS_LEVEL_INTERVAL)) // this triggers the boss level on the first 20 level
            .Merge(NextNextBossLevelData) // starts boss levels after level 20
            .Subscribe(ld => SetupLevelBoss(ld)).AddTo(root);
    }

    private void SetupLevelBoss(LevelData ld)
    {
        var bossDiff = getBossDifficulty(ld.LikesToCompleteStage, game.TotalEarningsPerSecond.Value); // determines the boss difficulty from the required likes and the current earnings
        var boss = socialPlatformService.GetNextBossByDifficulty(bossDiff);
        //getting the next boss from the social platform with the determined boss difficulty
        LevelBosses[ld.Level] = boss;
    }

    /// <summary>
    /// because of the boss timer will stop when the boss fight is lost we need to make sure we are not collecting like during the timer ran out
    /// </summary>
    /// <returns></returns>
    private IObservable<BigDouble> collectsDuringBoss()
    {
        return player.BufferedLikes.TakeUntil(BossEnds);
    }


    /// <summary>
    /// based on the required likes for completing the level and the likes earned per second/from tap it will determine the difficulty of the boss.
    /// </summary>
    /// <param name="likeReq"></param>
    /// <param name="lps"></param>
    /// <returns></returns>
    public BossDifficulty getBossDifficulty(BigDouble likeReq, BigDouble lps)
    {
        // Likes passive earnings bring in over one fight.
        BigDouble x = lps * settings.BossLevelDurationSeconds;
        // Each threshold is that passive amount plus N taps per second of average tap likes over
        // the fight; with 30 s, 2 per tap and 10 lps, req3 = 3*30*2 + 300 = 480.
        BigDouble req3 = (3 * settings.BossLevelDurationSeconds) * tappingService.AverageLikesFromTap + x;
        BigDouble req9 = (9 * settings.BossLevelDurationSeconds) * tappingService.AverageLikesFromTap + x;
        BigDouble req12 = (12 * settings.BossLevelDurationSeconds) * tappingService.AverageLikesFromTap + x;
        BigDouble req18 = (18 * settings.BossLevelDurationSeconds) * tappingService.AverageLikesFromTap + x;

        // Checked from the highest threshold down, so the first one exceeded gives the difficulty;
        // a requirement at or below req3 is veryEasy.
        if (likeReq > req18)
            return BossDifficulty.impossible;
        if (likeReq > req12)
            return BossDifficulty.hard;
        if (likeReq > req9)
            return BossDifficulty.normal;
        if (likeReq > req3)
            return BossDifficulty.easy;
        return BossDifficulty.veryEasy;
    }
}
