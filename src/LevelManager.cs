/*
 * Drives the stage screen by wiring the injected runners and services to scene objects through
 * UniRx streams. The progress bar, like-stream particles, stage-complete coins, boss/level node
 * visibility and a timeline of forty upcoming level items all follow game state this way. Start
 * binds the progress bar and node visibility at once, but holds back the like stream, the coins
 * and the timeline until the tutorial step reaches 9, 11 and 18. The timeline list is rebuilt on
 * each prestige and trimmed at the front and extended at the back after stage transitions.
 * Subscriptions end with this component or with the item they serve, through AddTo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Big;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class LevelManager : MonoBehaviour
{
    [Inject]
    private LevelRunner levelRunner;
    [Inject]
    private BossRunner bossRunner;
    [Inject]
    private SkillRunner skillRunner;
    [Inject]
    private GameInstantiator instantiator;
    [Inject]
    private PlayerData player;
    [Inject]
    private TutorialService tut;
    [Inject]
    private GameService game;
    [Inject]
    private UIState uiState;
    [Inject]
    private TappingService tappingService;
    [Inject]
    private LocalizationService loc;
    [Inject]
    private RewardService rewards;
    [Inject]
    private FollowersLeaderboardService followersLeaderboardService;
    [Inject]
    private AvatarRenderService avatarRenderService;


    [SerializeField]
    private ParticleSystem LikeStreamParticles;
    [SerializeField]
    private GameObject CommentPrefab;
    [SerializeField]
    private Transform CommentNode;
    [SerializeField]
    private Slider LevelProgressBar;
    [SerializeField]
    private GameObject FastProgressBarFill;
    [SerializeField]
    private GameObject NormalProgressBarFill;
    [SerializeField]
    private GameObject LevelNode;
    [SerializeField]
    private GameObject BossNode;
    [SerializeField]
    private GameObject LevelItemPrefab;
    [SerializeField]
    private GameObject BossItemPrefab;
    [SerializeField]
    private Transform TimeLineNode;
    [SerializeField]
    private GameObject TimelineTutorialBossImage;
    [SerializeField]
    private GameObject[] StageProgressBlockingGameObjects;
    [SerializeField]
    private ParticleSystem StageFinishedCoinParticles;
    [SerializeField]
    private BossInitManager bossInitManager;
    [SerializeField]
    private Animator LikeBarController;

    /// <summary>
    /// Timeline items in ascending level order, so index 0 is the nearest level and the last entry
    /// the farthest; the shifting loop in bindLevelObjects reads both ends and relies on this
    /// order.
    /// </summary>
    private List<GameObject> currentTimeLineObjects = new List<GameObject>();

    /// <summary>
    /// At most one comment is alive at a time; a new one destroys the old one first.
    /// </summary>
    private GameObject m_comment;
    /// <summary>
    /// The material copy currently on the tutorial boss image, kept so it can be destroyed when a
    /// newer copy replaces it.
    /// </summary>
    private Material m_tutorialBossMaterial;

    [Inject]
    private void Init()
    {
        levelRunner.StageProgressBlockingGameObjects = StageProgressBlockingGameObjects;
        levelRunner.LikeBarController = LikeBarController;
    }
    private void Start()
    {
        bindProgressbar();
        bindActive();

        // The badge and the avatar a win keeps belong to the boss of the level being entered.
        bossRunner.BossLevelData
            .Where(ld => bossRunner.LevelBosses.ContainsKey(ld.Level))
            .Select(ld => bossRunner.LevelBosses[ld.Level])
            .Subscribe(boss =>
            {
                bossInitManager.SetupTierImages(boss.leaderboardTier, followersLeaderboardService.CurrentLeaderboardTier.Value.Id);
                bossRunner.CurrentBossAvatar.Value = boss.avatar;
            })
            .AddTo(this);

        // Take(1) makes each binding happen once, on the first step value at or past its
        // threshold, so later steps don't subscribe again.
        player.TutorialStep.Where(step => step >= 9).Take(1).Subscribe(_ => bindLikeStream()).AddTo(this);
        player.TutorialStep.Where(step => step >= 18).Take(1).Subscribe(_ => bindLevelObjects()).AddTo(this);
        player.TutorialStep.Where(step => step >= 11).Take(1).Subscribe(_ => bindCompleteStage()).AddTo(this);

        // While a critical skill is active the coin particles are hidden, and bindCompleteStage
        // then drops every reward because of its activeInHierarchy check.
        skillRunner.CriticalSkillActive.Select(cs => !cs).SubscribeToActive(StageFinishedCoinParticles.gameObject).AddTo(this);
    }

    private void bindLevelObjects()
    {
        // Each value of the prestige count rebuilds the whole timeline from the current level.
        player.PrestigesDone.Subscribe(_ => InitializeLevelObjects()).AddTo(this);

        // The shift waits StageToStageInterval only when the stage being left was an ordinary
        // level; leaving any other type shifts at once.
        levelRunner.LastStageTransition
            .SelectMany(t => Observable.Timer(t.Previous.Type != LevelType.level ? TimeSpan.Zero : levelRunner.StageToStageInterval()).Select(_ => t))
            .Subscribe(t =>
            {
                // The level 39 beyond the current one is the last of forty items when the current
                // level sits at index 0. For example, with items 100..139 and current level 101,
                // initLevel is 140: it is appended and 100 dropped, leaving 101 first, so the loop
                // stops.
                var initLevel = levelRunner.LevelDatas.Data(t.Current.Level + (40L  - 1));
                while (t.Current.Level > currentTimeLineObjects[0].GetComponent<LevelObject>().GetLevel().Level && initLevel.Level > currentTimeLineObjects[currentTimeLineObjects.Count - 1].GetComponent<LevelObject>().GetLevel().Level)
                    {
                        SetupLevelItem(initLevel);
                        ShiftLevelItems();
                    }
            })
            .AddTo(this);
    }

    
    private void ShiftLevelItems()
    {
        // Removing the entry as well as destroying it keeps index 0 pointing at a live item for
        // the next comparison.
        currentTimeLineObjects[0].DestroyAndNotify();
        currentTimeLineObjects.RemoveAt(0);
    }

    private void bindCompleteStage()
    {
        // Only stage and boss completion rewards burst coins, and only while the coin particles
        // are visible.
        rewards.RewardGiven
            .Where(_ => StageFinishedCoinParticles.gameObject.activeInHierarchy)
            .Where(rg => rg.Source == IncomeType.StageCompleted || rg.Source == IncomeType.BossCompleted)
            .Subscribe(rg =>
            {
                EmitStageCompleteCoins(rg.Reward.Amount, rg.Source);
            }).AddTo(this);
    }

    private void bindActive()
    {
        // BossNode and LevelNode get complementary conditions, so exactly one is active for each
        // value. BypassStarChallenge is read at emit time, so a bypass change alone toggles
        // neither.
        bossRunner.BossLevelActive.Select(bla => bla && !(levelRunner.BypassStarChallenge.Value)).SubscribeToActive(BossNode).AddTo(this);
        bossRunner.BossLevelActive.Select(bla => !bla || (levelRunner.BypassStarChallenge.Value)).SubscribeToActive(LevelNode).AddTo(this);
    }

    private void bindProgressbar()
    {
        // Streaming counts as fast when a stage needs at most 0.2 seconds of earnings; 100 likes
        // at 1000 per second gives 0.1, so the fast fill shows.
        IObservable<bool> fastStreaming = game.TotalEarningsPerSecond.CombineLatest(levelRunner.CurrentData, (lps, ld) => ld.LikesToCompleteStage / lps <= 0.2f).DistinctUntilChanged();

        fastStreaming.SubscribeToActive(FastProgressBarFill).AddTo(this);
        fastStreaming.Select(f => !f).SubscribeToActive(NormalProgressBarFill).AddTo(this);

        // Values up to 999999 go through Floor(6) and ToInt before DistinctUntilChanged, and
        // larger ones pass unchanged. Progress is buffered likes over the stage target, for
        // example 250 of 1000 gives 0.25. It emits only while a stage is active, and
        // CompletedStage forces 0.
        player.PrestigeLikes.Select(pl => pl > 999999 ? pl : new BigDouble((pl).Floor(6).ToInt())).DistinctUntilChanged()
            .CombineLatest(levelRunner.CurrentData, (_, ld) => (player.BufferedLikes.Value / ld.LikesToCompleteStage).ToFloat())
            .Where(_ => levelRunner.StageActivated.Value)
            .Merge(levelRunner.CompletedStage.Select(s => 0f))
            .DistinctUntilChanged()
            .Subscribe(progress =>
            {
                LevelProgressBar.value = progress;
            })
            .AddTo(this);
    }

    private void InitializeLevelObjects()
    {
        // Clears every existing item before building the new list.
        while (currentTimeLineObjects.Count > 0)
        {
            ShiftLevelItems();
        }

        LevelData iterator = levelRunner.CurrentData.Value;

        // When a boss level is available and the current stage is an ordinary level, the timeline
        // starts at the next level instead.
        if (player.Level.BossLevelAvailable.Value && iterator.Type == LevelType.level)
        {
            iterator = levelRunner.LevelDatas.next(iterator.Level);
        }

        // Forty items, i from 0 to 39, matching the 40 - 1 offset used when shifting.
        for (int i = 0; i <= 39; i++)
        {
            SetupLevelItem(iterator);
            iterator = levelRunner.LevelDatas.next(iterator.Level);

        }
    }

    private void SetupLevelItem(LevelData ld)
    {
        if (ld.Type == LevelType.boss)
        {
            var item = instantiator.Instantiate(BossItemPrefab);
            item.transform.SetParent(TimeLineNode, false);
            // The texture lookup is delayed by one frame.
            SetupBossItem(item, ld, 1);
            currentTimeLineObjects.Add(item);
        }
        else
        {
            var item = instantiator.Instantiate(LevelItemPrefab);
            item.transform.SetParent(TimeLineNode, false);
            item.GetComponent<LevelItem>().SetupLevelItem(ld, player, uiState, loc);
            currentTimeLineObjects.Add(item);
        }
    }

    private void SetupBossItem(GameObject item, LevelData ld, int delayRenderFrames = 0)
    {
        // Kept hidden until SetBossItemTexture has a texture to show.
        item.SetActive(false);

        item.GetComponent<BossLevelItem>().SetupBossLevelItem(ld, player, levelRunner);

        (delayRenderFrames <= 0 ? Observable.Return(0L) : Observable.TimerFrame(delayRenderFrames))
            .Subscribe(_ =>
            {
                // Without a boss entry yet, the item waits for the add or replace subscription
                // below.
                if (bossRunner.LevelBosses.ContainsKey(ld.Level))
                {
                    SetBossItemTexture(item, ld);
                }
            })
            .AddTo(item);

        // Re-textures whenever the boss for this level is added or replaced; AddTo(item) ends this
        // when the item is destroyed.
        bossRunner.LevelBosses.ObserveReplace().Select(e => e.Key)
        .Merge(bossRunner.LevelBosses.ObserveAdd().Select(e => e.Key))
        .Where(entry => entry == ld.Level)
        .Subscribe(entry =>
        {
            SetBossItemTexture(item, ld);
        })
        .AddTo(item);
    }

    private void SetBossItemTexture(GameObject item, LevelData ld)
    {
        // Indexes directly; both callers check or observe that the key is present.
        var boss = bossRunner.LevelBosses[ld.Level];

        // Every call overwrites NextBoss, so the most recently textured boss item wins.
        player.NextBoss = boss;

        // The item is shown only in the callback, once the avatar texture has been rendered.
        avatarRenderService.GetTextureForAvatarAsync(boss.avatar, null, tex =>
        {
            item.GetComponent<BossLevelItem>().SetupBossNameAndTexture(boss.avatar.DisplayName.Value, tex);
            item.SetActive(true);

            if (!tut.InitialTutorialComplete.Value)
            {
                Image BossImage = TimelineTutorialBossImage.GetComponent<Image>();
                // During the initial tutorial the image gets its own material copy, so the texture
                // change doesn't reach the material it was copied from.
                Material newMaterial = new Material(BossImage.material);
                newMaterial.SetTexture("_MainTex", tex);
                BossImage.material = newMaterial;
                // The copy from the last boss texture is shown no more.
                if (m_tutorialBossMaterial != null)
                    Destroy(m_tutorialBossMaterial);
                m_tutorialBossMaterial = newMaterial;
            }
        });
    }

    private void InstantiateComment()
    {
        if (m_comment != null)
            m_comment.DestroyAndNotify();

        m_comment = instantiator.Instantiate(CommentPrefab);
        m_comment.transform.SetParent(CommentNode, false);

        // Draws 1 and 2 take the parameterX1 suffix filled with the stage's likes target, draw 3
        // takes the suffix with a fixed name, and others use the bare key. For example, 2 gives
        // "core.comment2.parameterX1".
        int rand = GameService.RandomNumber(1, 22);
        string key = "core.comment" + rand;
        string comment = string.Empty;
        if (rand <= 3)
            key += ".parameterX1";
        if (rand <= 2)
        {
            comment = loc.Text(key, levelRunner.CurrentData.Value.LikesToCompleteStage.ToString(2));
        }
        else if (rand == 3)
            comment = loc.Text(key, "n00b1337");
        else
            comment = loc.Text(key);

        m_comment.GetComponent<CommentItem>().SetupComment(comment);

        // After three seconds destroys whatever comment is current then, if any.
        Observable.Timer(TimeSpan.FromSeconds(3))
            .Where(_ => m_comment != null)
            .Subscribe(_ => m_comment.DestroyAndNotify())
            .AddTo(this);
    }

    private void EmitStageCompleteCoins(BigDouble coins, IncomeType it)
    {
        // At most 6 coins for a boss and 3 for a stage, fewer when the reward is smaller; a stage
        // reward of 2 emits 2.
        var emitCount = BigDouble.Min(it == IncomeType.BossCompleted ? 6 : 3, coins).ToInt();
        StageFinishedCoinParticles.Emit(emitCount);
    }

    private string LikeProgressText(BigDouble c, BigDouble toComplete)
    {
        // Caps the shown count at the target, so 1200 of 1000 shows the target on both sides.
        var showCount = c >= toComplete ? toComplete : c;

        return showCount.Floor(2).ToString(2) + "/" + toComplete.Floor(2).ToString(2);
    }

    private void bindLikeStream()
    {
        //streaming stops
        game.TotalEarningsPerSecond.Where(eps => eps < Mathf.Epsilon).Subscribe(_ =>
        {
            // Emission stops when earnings per second fall below epsilon.
            var em = LikeStreamParticles.emission;
            em.rateOverTime = 0f;
        }).AddTo(this);

        //streaming starts
        game.TotalEarningsPerSecond.Where(eps => eps > Mathf.Epsilon)
            .Select(eps => BigDouble.Min(1d, GameSettings.LIKESTREAM_PARTICLE_EMISSION_COEFFICIENT * eps).ToFloat())
            .Subscribe(emissionFactor =>
            {
                var em = LikeStreamParticles.emission;
                // The factor is capped at 1, so the rate runs from 0.5 to 2.7 and is multiplied by
                // 4 while a skill is active. A factor of 0.5 gives 1.6, or 6.4 with a skill.
                em.rateOverTime = (0.5f + emissionFactor * 2.2f) * (skillRunner.AnySkillActive.Value ? 4 : 1);
            }).AddTo(this);

        // The skill stream is combined in only so that speeds are recomputed when a skill starts
        // or ends.
        tappingService.TappingIntensityCurve.CombineLatest(skillRunner.AnySkillActive, (ti, skill) => ti)
            .Subscribe(ti =>
            {
                var skillFactor = skillRunner.AnySkillActive.Value ? 6f : 1f;
                var main = LikeStreamParticles.main;
                var speed = main.startSpeed;

                // At intensity 1 without a skill speeds span 0.4 to 2.0; with a skill, 2.4 to 12.
                speed.constantMin = skillFactor * (0.1f + ti * 0.3f);
                speed.constantMax = skillFactor * (0.3f + ti * 1.7f);
                main.startSpeed = speed;
            }).AddTo(this);

        //every nine taps emit one extra particle
        tappingService.Taps
            .Where(_ => game.TotalEarningsPerSecond.Value > 0)
            .Buffer(9)
            .Subscribe(_ =>
            {
                LikeStreamParticles.Emit(1);
            }).AddTo(this);

        // With zero earnings per second, each distinct prestige likes value emits one particle, so
        // likes gained by other means still show.
        player.PrestigeLikes
            .Where(pl => game.TotalEarningsPerSecond.Value == BigDouble.Zero)
            .Select(pl => pl > 999999 ? pl : new BigDouble((pl).Floor(6).ToInt())).DistinctUntilChanged()
        .Subscribe(_ => LikeStreamParticles.Emit(1)).AddTo(this);
    }

    private string createFeedbackText(string activity)
    {
        // The first draw picks the key family: 1 or 2 generic, 3 generic by streaming theme, 4 by
        // activity. A draw above 4 leaves the bare prefix as the key.
        var randomFeedbackNumber = GameService.RandomNumber(1, 5);
        string key = "StageFinishedFeedback.";

        if (randomFeedbackNumber <= 2)
        {
            randomFeedbackNumber = GameService.RandomNumber(1, 6);
            key += "Generic" + randomFeedbackNumber;
        }
        else if (randomFeedbackNumber == 3)
        {
            randomFeedbackNumber = GameService.RandomNumber(1, 4);
            key += ("Generic." + player.StreamingTheme.Value + randomFeedbackNumber);
        }
        else if (randomFeedbackNumber == 4)
        {
            randomFeedbackNumber = GameService.RandomNumber(1, 4);
            key += (activity + randomFeedbackNumber);
        }

        return loc.Text(key);
    }

}
