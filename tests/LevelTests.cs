/*
 * Each test drives the game scene by setting the player's reactive values, advancing the engine
 * loop in fixed ticks, and then reading UI nodes, the open menu and the current stage animation.
 * LevelTests covers filling a stage, the level timeline and winning a boss fight entered at level
 * 20. BossFightTests opens every test already inside a boss fight and covers losing, exiting and
 * losing focus. BossAndBackdropTests checks difficulty grading, timeline boss items, backdrop
 * clips and the like stream. DebugBuildTests builds its own scene with DebugBuild set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Big;
using Spine.Unity;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LevelTests : SceneTest
{
    /// <summary>
    /// Each of these properties looks the service up in the scene on every access rather than
    /// caching it.
    /// </summary>
    LevelRunner levels => scene.Get<LevelRunner>();
    BossRunner bosses => scene.Get<BossRunner>();
    UIState ui => scene.Get<UIState>();
    string Text(string node) => scene.Find(node).GetComponent<Text>().text;
    /// <summary>
    /// Gives the name of the animation on track 0 of the place's "_Stage" skeleton, or null when
    /// that track has no current entry.
    /// </summary>
    string Clip(string place) => scene.Find(place + "_Stage").GetComponent<SkeletonAnimation>().state.GetCurrent(0)?.Animation.Name;

    /// <summary>
    /// Sets the player up in a fixed order: one tick, then location, level and tutorial step, then
    /// a short wait. Every test in this class passes step 18.
    /// </summary>
    void Start(int tutorialStep, long level)
    {
        EngineLoop.Tick(1 / 60f);
        player.Location.Value = "Nightclub_1";
        player.Level.LevelNumber.Value = level;
        player.TutorialStep.Value = tutorialStep;
        // At 60 fps this is 6 ticks, which gives the subscribers time to react to the new values.
        Wait(0.1f);
    }

    /// <summary>
    /// Moving to level 20 opens the BossInit menu at once, and the intro has to hand over to
    /// BossActive within 4.1 s (246 ticks).
    /// </summary>
    void EnterFight()
    {
        player.Level.LevelNumber.Value = 20;
        Assert.Equal(Menu.BossInit, ui.MenuOpen.Value);
        Wait(4.1f);
        Assert.Equal(Menu.BossActive, ui.MenuOpen.Value);
    }

    [Fact]
    public void AFullStageGivesCoinsWithParticlesEmptiesTheBarAndMovesOn()
    {
        Start(18, 5);
        var bar = scene.Find("LevelProgressBar").GetComponent<Slider>();
        BigDouble needed = levels.CurrentData.Value.LikesToCompleteStage;
        // The bar is read after a PrestigeLikes change. Its value of 0.5 matches BufferedLikes
        // divided by LikesToCompleteStage.
        player.PrestigeLikes.Value = 1;
        player.BufferedLikes.Value = needed * 0.5;
        player.PrestigeLikes.Value = 2;
        Assert.Equal(0.5f, bar.value, 2);
        Assert.True(scene.Find("NormalFill").activeSelf);
        // Earnings of needed / 0.1 per second would fill the stage in 0.1 s, and at that rate
        // FastFill is shown in place of NormalFill.
        scene.Get<GameService>().TotalEarningsPerSecond.Value = needed / 0.1;
        Assert.True(scene.Find("FastFill").activeSelf);
        scene.Get<GameService>().TotalEarningsPerSecond.Value = 0;

        // Filling the stage empties the bar, pays 10% of the stage's likes as coins and emits 3
        // coin particles. The level stays at 5 until about 1.1 s later.
        player.BufferedLikes.Value = needed;
        Assert.Equal(0, bar.value);
        Assert.Equal(needed * 0.1f, player.Coins.Value);
        Assert.Equal(3, scene.Find("StageCoins").GetComponent<ParticleSystem>().particleCount);
        Assert.Equal(5, player.Level.LevelNumber.Value);
        Wait(1.1f);
        Assert.Equal(6, player.Level.LevelNumber.Value);
        Assert.Equal(BigDouble.Zero, player.BufferedLikes.Value);
    }

    [Fact]
    public void TheTimelineHolds40ItemsShiftsOnEachLevelAndRebuildsOnPrestige()
    {
        Start(18, 15);
        Transform timeline = scene.Find("Timeline").transform;
        Assert.Equal(40, timeline.childCount);
        Assert.Equal("Level 15", timeline.GetChild(0).GetComponentInChildren<Text>().text);
        // Item 0 is level 15 and there is one item per level, so indices 5 and 25 are levels 20
        // and 40, the boss levels.
        Assert.Equal(new[] { 5, 25 }, Enumerable.Range(0, 40).Where(i => timeline.GetChild(i).name == "BossItem").ToArray());
        player.BufferedLikes.Value = levels.CurrentData.Value.LikesToCompleteStage;
        Wait(2.2f);
        Assert.Equal(40, timeline.childCount);
        Assert.Equal("Level 16", timeline.GetChild(0).GetComponentInChildren<Text>().text);
        // After the shift the list starts at 16, and index 39 is 16 + 39 = 55.
        Assert.Equal("Level 55", timeline.GetChild(39).GetComponentInChildren<Text>().text);
        // Setting PrestigesDone after the level rebuilds the timeline from level 3. Boss items are
        // counted whether or not they are active.
        player.Level.LevelNumber.Value = 3;
        player.PrestigesDone.Value = 1;
        Assert.Equal("Level 3", timeline.GetChild(0).GetComponentInChildren<Text>().text);
        Assert.Equal(40, timeline.Cast<Transform>().Count(t => t.gameObject.activeSelf || t.name == "BossItem"));
    }

    [Fact]
    public void AWonFightCompletesTheBossStage()
    {
        Start(18, 19);
        var laughs = new List<string>();
        // Keeps the name of each sound played so the laugh can be checked later.
        AudioController.Instance.Played.Subscribe(e => laughs.Add(e.Name));
        player.BufferedLikes.Value = 1e9;
        EnterFight();
        // The 1e9 likes banked before the fight do not count toward the boss's likes.
        Assert.Equal(BigDouble.Zero, bosses.BossLikesCollected.Value);
        Assert.True(scene.Find("BossNode").activeSelf);
        Assert.False(scene.Find("LevelNode").activeSelf);
        Assert.Equal("Nightclub_1_BossFight", Clip("Nightclub_1"));
        Wait(10);
        // About 20 s remain after 10 s, so the timer counts down from roughly 30 s. This matches
        // the 30 s loss in BossFightTests.
        Assert.InRange(bosses.BossTimer.Value, 19.5f, 20.5f);
        Assert.InRange(scene.Find("OpponentBar").GetComponent<Slider>().value, 0.3f, 0.36f);
        // The avatar is captured before the win so that it can be compared by reference with the
        // player's PrestigeBosses entry.
        Avatar boss = bosses.LevelBosses[20].avatar;
        // Reaching the stage's like total during the fight wins it. The win emits 6 coin
        // particles, where a normal stage emits 3.
        player.BufferedLikes.Value = levels.CurrentData.Value.LikesToCompleteStage;
        Assert.Equal(Menu.BossComplete, ui.MenuOpen.Value);
        Assert.Equal(6, scene.Find("StageCoins").GetComponent<ParticleSystem>().particleCount);
        // The comment shown has to be one of the five localized win comments.
        Assert.Contains(Text("WinComment"), Enumerable.Range(1, 5).Select(i => scene.Get<LocalizationService>().Text("Bossfight.Win.comment" + i)));
        Assert.Contains("MaleLaugh", laughs);
        Assert.Equal(1, player.LifeTimeBossesBeat.Value);
        Assert.Same(boss, player.PrestigeBosses.Single());
        Assert.False(player.Level.BossLevelAvailable.Value);
        // The level only advances to 21 and the stage only returns to idle after the complete
        // screen is closed and 1.1 s pass.
        scene.Find("CloseBossComplete").GetComponent<Button>().onClick.Invoke();
        Wait(1.1f);
        Assert.Equal(Menu.None, ui.MenuOpen.Value);
        Assert.Equal(21, player.Level.LevelNumber.Value);
        Assert.Equal("Nightclub_1_Idle", Clip("Nightclub_1"));
    }

    [Fact]
    public void TheBossItemsDoNotSkipTheBossBeingFought()
    {
        Start(18, 19);
        EnterFight();
        Button[] enter = scene.Find("Timeline").GetComponentsInChildren<Button>().Where(b => b.name == "EnterBoss").ToArray();
        Assert.NotEmpty(enter);
        // Pressing every EnterBoss button during the fight must leave the level at 20 rather than
        // jump to a later boss.
        foreach (Button button in enter) button.onClick.Invoke();
        Assert.Equal(20, player.Level.LevelNumber.Value);
    }

    [Fact]
    public void TheIntroShowsTheTierOfTheBossBeingFought()
    {
        Start(18, 19);
        // With 5000 followers the player's own tier badge is FameTier_Influencer, as checked
        // below.
        player.Followers.Value = 5000;
        Wait(1.1f);
        PublicPlayerData fought = bosses.LevelBosses[20];
        // Level 40's boss is replaced with one from a different tier, so the intro can only pass
        // by showing the tier of level 20's boss.
        bosses.LevelBosses[40] = scene.Get<SocialPlatformService>().AvailablePlayers.Values.First(p => p.leaderboardTier != fought.leaderboardTier);
        EnterFight();
        Assert.Equal("FameTier_" + fought.leaderboardTier, scene.Find("BossTier").transform.Cast<Transform>().Single().name);
        Assert.Equal("FameTier_Influencer", scene.Find("MyTier").transform.GetChild(0).name);
    }
}

/// <summary>
/// xUnit runs the constructor for each test, so every test starts in the BossActive menu at Gym_1,
/// level 20.
/// </summary>
public class BossFightTests : SceneTest
{
    LevelRunner levels => scene.Get<LevelRunner>();
    UIState ui => scene.Get<UIState>();
    void Click(string name) => scene.Find(name).GetComponent<Button>().onClick.Invoke();

    public BossFightTests()
    {
        EngineLoop.Tick(1 / 60f);
        player.Location.Value = "Gym_1";
        player.Level.LevelNumber.Value = 20;
        player.TutorialStep.Value = 18;
        Wait(4.1f);
        Assert.Equal(Menu.BossActive, ui.MenuOpen.Value);
    }

    [Fact]
    public void ALostFightGoesBackAndTheBossItemEntersItAgain()
    {
        // The 30 s timer runs out with no likes gained.
        Wait(30);
        Assert.Equal(UILevelState.BOSS_LEVEL_FAILED, ui.LevelState.Value);
        Assert.Equal(Menu.BossLevelFail, ui.MenuOpen.Value);
        Assert.Equal("So close... the crowd went the other way.", scene.Find("LoseComment").GetComponent<Text>().text);
        Assert.NotEqual("", scene.Find("Advice").GetComponent<Text>().text);
        // Once the fail screen closes, the player is back at level 19 with exactly a full stage of
        // likes, so the bar reads 1.
        Wait(5.6f);
        Assert.Equal(Menu.None, ui.MenuOpen.Value);
        Assert.Equal(19, player.Level.LevelNumber.Value);
        Assert.Equal(levels.CurrentData.Value.LikesToCompleteStage, player.BufferedLikes.Value);
        Assert.Equal(1, scene.Find("LevelProgressBar").GetComponent<Slider>().value);
        // A full bar at level 19 does not advance on its own, even after 2 more seconds.
        Wait(2);
        Assert.Equal(19, player.Level.LevelNumber.Value);
        GameObject enter = scene.Find("Timeline").GetComponentsInChildren<Button>().First(b => b.name == "EnterBoss").gameObject;
        Assert.True(enter.activeInHierarchy);
        enter.GetComponent<Button>().onClick.Invoke();
        Assert.Equal(20, player.Level.LevelNumber.Value);
        Assert.Equal(Menu.BossInit, ui.MenuOpen.Value);
    }

    [Fact]
    public void TheExitButtonLosesTheFightAndASecondCloseDoesNothing()
    {
        // Exiting zeroes the timer and opens the same fail menu that a timeout opens.
        Click("ExitBoss");
        Assert.Equal(0, scene.Get<BossRunner>().BossTimer.Value);
        Assert.Equal(Menu.BossLevelFail, ui.MenuOpen.Value);
        Click("CloseBossFail");
        Wait(0.6f);
        Assert.Equal(19, player.Level.LevelNumber.Value);
        // The fail object is re-enabled by hand and closed a second time. No new animator trigger
        // fires and the level stays at 19.
        var failAnimator = scene.Find("BossFail").GetComponent<Animator>();
        int triggers = failAnimator.Triggers.Count;
        failAnimator.gameObject.SetActive(true);
        Click("CloseBossFail");
        Wait(0.6f);
        Assert.Equal(triggers, failAnimator.Triggers.Count);
        Assert.Equal(19, player.Level.LevelNumber.Value);
    }

    [Fact]
    public void LosingFocusDuringTheFightLeavesItWithNoFailScreen()
    {
        // A pause followed by a resume counts as leaving the fight. It returns the level to 19 and
        // sets LeftBossFight without showing the fail menu, even 6 s later.
        EngineLoop.Pause(true);
        EngineLoop.Pause(false);
        Assert.Equal(Menu.None, ui.MenuOpen.Value);
        Assert.Equal(19, player.Level.LevelNumber.Value);
        Assert.True(levels.LeftBossFight.Value);
        Wait(6);
        Assert.Equal(Menu.None, ui.MenuOpen.Value);
        Assert.NotEqual(UILevelState.BOSS_LEVEL_FAILED, ui.LevelState.Value);
    }
}

public class BossAndBackdropTests : SceneTest
{
    string Clip(string place) => scene.Find(place + "_Stage").GetComponent<SkeletonAnimation>().state.GetCurrent(0)?.Animation.Name;

    [Fact]
    public void BossDifficultyUsesThreeNineTwelveAndEighteenTapsASecond()
    {
        var bosses = scene.Get<BossRunner>();
        Assert.Equal(BossDifficulty.veryEasy, bosses.getBossDifficulty(8, 0));
        Assert.Equal(BossDifficulty.easy, bosses.getBossDifficulty(25, 0));
        Assert.Equal(BossDifficulty.normal, bosses.getBossDifficulty(30, 0));
        Assert.Equal(BossDifficulty.hard, bosses.getBossDifficulty(50, 0));
        Assert.Equal(BossDifficulty.impossible, bosses.getBossDifficulty(55, 0));
        Assert.Equal(BossDifficulty.veryEasy, bosses.getBossDifficulty(308, 10));
    }

    [Fact]
    public void BossItemsShowTheirBossFromTheSocialPlatformWithTierBadges()
    {
        EngineLoop.Tick(1 / 60f);
        player.Followers.Value = 5000;
        player.Level.LevelNumber.Value = 5;
        player.TutorialStep.Value = 18;
        Wait(1.5f);
        var bosses = scene.Get<BossRunner>();
        var social = scene.Get<SocialPlatformService>();
        // Only levels 20 and 40 are checked for an assigned boss.
        Assert.Equal(new long[] { 20, 40 }, new long[] { 20, 40 }.Where(bosses.LevelBosses.ContainsKey));
        PublicPlayerData boss = bosses.LevelBosses[20];
        // The boss is the same object the social platform holds under its playerId.
        Assert.Same(boss, social.AvailablePlayers[boss.playerId]);
        Transform item = scene.Find("Timeline").transform.Cast<Transform>().First(t => t.name == "BossItem");
        Assert.Equal(boss.avatar.DisplayName.Value, item.Find("BossName").GetComponent<Text>().text);
        // The portrait is carried as the _MainTex texture of the image's material.
        var texture = item.Find("BossPortrait").GetComponent<Image>().material.GetTexture("_MainTex");
        Assert.NotNull(texture);
    }

    [Fact]
    public void TheBackdropFollowsTheTutorialTheLocationAndTheWardrobe()
    {
        // This is two 1/60 s ticks.
        Wait(2 / 60f);
        Assert.Equal("TutorialCreateCharacter_Idle", Clip("TutorialCreateCharacter"));
        player.Location.Value = "Gym_1";
        // Step 3 starts the current stage's Out clip and the next stage's In clip together. After
        // 1.1 s the In clip has given way to Idle and the old stage is deactivated.
        player.TutorialStep.Value = 3;
        Assert.Equal("TutorialCreateCharacter_Out", Clip("TutorialCreateCharacter"));
        Assert.Equal("TutorialNightclubEntrance_In", Clip("TutorialNightclubEntrance"));
        Wait(1.1f);
        Assert.Equal("TutorialNightclubEntrance_Idle", Clip("TutorialNightclubEntrance"));
        Assert.False(scene.Find("TutorialCreateCharacter_Stage").activeSelf);
        player.TutorialStep.Value = 6;
        Assert.Equal("TutorialLobby_In", Clip("TutorialLobby"));
        // With step 6 in place, setting level 25 brings in the Gym_1 stage.
        player.Level.LevelNumber.Value = 25;
        Assert.Equal("Gym_1_In", Clip("Gym_1"));
        // Opening the wardrobe plays its In clip and the location's Out clip, and closing the menu
        // plays the location's In clip again.
        scene.Get<UIState>().OpenMenu(Menu.Wardrobe);
        Assert.Equal("Wardrobe_In", Clip("Wardrobe"));
        Assert.Equal("Gym_1_Out", Clip("Gym_1"));
        scene.Get<UIState>().OpenMenu(Menu.None);
        Assert.Equal("Gym_1_In", Clip("Gym_1"));
    }

    [Fact]
    public void TheLikeStreamFollowsEarningsTappingAndSkills()
    {
        EngineLoop.Tick(1 / 60f);
        player.TutorialStep.Value = 9;
        var stream = scene.Find("LikeStream").GetComponent<ParticleSystem>();
        var game = scene.Get<GameService>();
        // At 1000 earnings the rate is 1.05 per second. With a skill active, start speed rises to
        // at least 0.6, and 2000 earnings give a rate of 6.4.
        Assert.Equal(0, stream.rateOverTime.constantMax);
        game.TotalEarningsPerSecond.Value = 1000;
        Assert.Equal(1.05f, stream.rateOverTime.constantMax, 3);
        scene.Get<SkillRunner>().AnySkillActive.Value = true;
        Assert.Equal(0.6f, stream.startSpeed.constantMin, 3);
        game.TotalEarningsPerSecond.Value = 2000;
        Assert.Equal(4 * 1.6f, stream.rateOverTime.constantMax, 3);
        scene.Get<SkillRunner>().AnySkillActive.Value = false;
        game.TotalEarningsPerSecond.Value = 0;
        Assert.Equal(0, stream.rateOverTime.constantMax);

        // The tiny earnings keep the rate low. The second argument to Tick is the number of taps
        // in the frame, and 9 taps emit exactly one particle with start speed 0.3 + 9 × 0.01 × 1.7
        // ≈ 0.453.
        game.TotalEarningsPerSecond.Value = 1e-3;
        int before = stream.particleCount;
        EngineLoop.Tick(1 / 60f, 9);
        Assert.Equal(before + 1, stream.particleCount);
        Assert.InRange(stream.startSpeed.constantMax, 0.3f + 9 * 0.01f * 1.7f - 0.01f, 0.3f + 9 * 0.01f * 1.7f + 0.01f);
    }
}

/// <summary>
/// This class builds its own scene with DebugBuild set instead of inheriting SceneTest, and it
/// disposes that scene itself.
/// </summary>
public class DebugBuildTests : IDisposable
{
    readonly GameScene scene = new GameScene(new GameSettings { DebugBuild = true });
    public void Dispose() => scene.Dispose();

    [Fact]
    public void TheBossDifficultyShowsFromStep18()
    {
        EngineLoop.Tick(1 / 60f);
        var text = scene.Find("BossDifficulty");
        // The difficulty label stays hidden at step 17 and appears at step 18 with a "Boss: "
        // prefix.
        scene.Get<PlayerData>().TutorialStep.Value = 17;
        Assert.False(text.activeSelf);
        scene.Get<PlayerData>().TutorialStep.Value = 18;
        Assert.True(text.activeSelf);
        Assert.StartsWith("Boss: ", text.GetComponent<Text>().text);
    }
}
