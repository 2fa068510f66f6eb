/*
 * Drives the boss-fight screen by binding reactive streams from the injected runners, player data
 * and UI state to sliders, texts, particles, animators and menu changes, all set up once in Start
 * and disposed with the component through AddTo. Level-state changes open the intro or skip menu
 * and switch it after a timer. The PassedBoss stream fans out to the win or fail dialog, voice
 * lines and comments, and each of these is ignored while the star challenge is bypassed. The win
 * and fail dialogs share one flag, so each closes only once per showing, whether by its timer or
 * by a button.
 */
using Big;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class BossLevelManager : MonoBehaviour
{

	[Inject]
	LevelRunner levelRunner;

	[Inject]
	BossRunner bossRunner;

	[Inject]
	PlayerData player;

	[Inject]
	UIState uiState;

	[Inject]
	ApplicationStateService applicationStateService;

	[Inject]
	GameSettings settings;

	[Inject]
	GameService game;

	[Inject]
	LocalizationService locService;

	#region Boss Level Stuff

	[SerializeField] Slider PlayerSlider;
	[SerializeField] Slider OpponentSlider;

	[SerializeField] ParticleSystem BossStream;

	[SerializeField] Text IntroPlayerNameText;
	[SerializeField] Text IntroOpponentNameText;

	[SerializeField] Text PlayerLikeAmountText;
	[SerializeField] Text OpponentLikeAmountText;

	[SerializeField] Text PlayerNameText;
	[SerializeField] Text OpponentNameText;

	[SerializeField] Text DBGBossDifficultyText;
	[SerializeField] Text ViewerText;

	[SerializeField] Animator SceneContentAnimator;
	[SerializeField] Animator BossCompleteAnimator;
	[SerializeField] Animator BossFailedAnimator;
	[SerializeField] Animator VignetteAnimator;

	[SerializeField] Text CompleteCommentText;
	[SerializeField] Text FailCommentText;
	[SerializeField] Text FailAdviceText;

	/// <summary>
	/// Built from BossLevelData and subscribed twice, so each label gets its own chain; levels with
	/// no entry in LevelBosses produce no name.
	/// </summary>
	IObservable<string> OpponentName;

	/// <summary>
	/// Reset to false whenever the win or fail dialog opens and set by the first close, so a timer
	/// and a button closing the same dialog trigger the exit only once.
	/// </summary>
	private bool m_closingBossComplete;

	#endregion

	void Start()
	{
		if(settings.DebugBuild)
		{
			// Take(1) binds the debug difficulty label a single time, once the tutorial reaches
			// step 18.
			player.TutorialStep
				.Where(step => step >= 18)
				.Take(1)
				.Subscribe(_ =>
				{
					DBGBossDifficultyText.gameObject.SetActive(settings.DebugBuild);

					bossRunner.NextBossLevelData.CombineLatest(
					game.TotalEarningsPerSecond,
					(LevelData bld, BigDouble lps) => bossRunner.getBossDifficulty(bld.LikesToCompleteStage, lps)
					.ToString())
					.Select(difficulty => { return "Boss: " + difficulty; })
					.SubscribeToText(DBGBossDifficultyText)
					.AddTo(this);
				}).AddTo(this);
		}

		player.Avatar.DisplayName
			.SubscribeToText(PlayerNameText)
			.AddTo(this);
		player.Avatar.DisplayName
			.SubscribeToText(IntroPlayerNameText)
			.AddTo(this);

		// Start transition into boss level
		uiState.LevelState
			.Where(ls => ls == UILevelState.BOSS_LEVEL_INIT)
			.Do(_ => uiState.MenuOpen.Value = Menu.BossInit)
			.SelectMany(_ => Observable.Timer(TimeSpan.FromSeconds(4.0)))
			.Subscribe(_ => uiState.MenuOpen.Value = Menu.BossActive)
			.AddTo(this);

		// Boss Level Skipped, return to previous level.
		uiState.LevelState
			.Where(ls => ls == UILevelState.BOSS_LEVEL_SKIPPED)
			.Do(_ => uiState.MenuOpen.Value = Menu.BossSkip)
			.SelectMany(_ => Observable.Timer(TimeSpan.FromSeconds(1.5)))
			.Subscribe(_ => uiState.MenuOpen.Value = Menu.None)
			.AddTo(this);

		OpponentName = bossRunner.BossLevelData
			.Where(ld => bossRunner.LevelBosses.ContainsKey(ld.Level))
			.Select(ld => bossRunner.LevelBosses[ld.Level].avatar.DisplayName.Value);

		OpponentName
			.SubscribeToText(OpponentNameText)
			.AddTo(this);

		OpponentName
			.SubscribeToText(IntroOpponentNameText)
			.AddTo(this);

		bossRunner.BossLikesCollected
			.Select(l => BigString.ToString(l.Floor(2), 2))
			.SubscribeToText(PlayerLikeAmountText)
			.AddTo(this);

		// val is the fraction of the duration left at timer t: with 30 s and t = 12, val = 0.6,
		// and the opponent text shows 0.6 times the current level's LikesToCompleteStage.
		bossRunner.BossTimer
		.Select(t => (settings.BossLevelDurationSeconds - t) / settings.BossLevelDurationSeconds)
		.Subscribe(val =>
		{
			OpponentSlider.value = val;
			OpponentLikeAmountText.text = BigString.ToString((levelRunner.CurrentData.Value.LikesToCompleteStage * val).Floor(2), 2);
		}).AddTo(this);

		// Player bar is collected likes over the current level's target: 250 of 1000 gives 0.25;
		// nothing here clamps it to 1.
		bossRunner.BossLikesCollected
			.CombineLatest(levelRunner.CurrentData, (bc, cd) => (bc / cd.LikesToCompleteStage))
			.Subscribe(progress =>
			{
				PlayerSlider.value = progress.ToFloat();
			}).AddTo(this);

		// Opponent likes per second, scaled and capped at 1, sets the particle rate: a factor of 1
		// gives 1 + 6 = 7 per second.
		bossRunner.BossLevelData
				.Select(bld => (bld.LikesToCompleteStage / settings.BossLevelDurationSeconds))
				.Select(opponentLPS => BigDouble.Min(1.0, GameSettings.LIKESTREAM_PARTICLE_EMISSION_COEFFICIENT * opponentLPS).ToFloat())
				.Subscribe(emissionFactor =>
				{
					var emissionModule = BossStream.emission;

					emissionModule.rateOverTime =
					1.0f + emissionFactor * 6.0f;
				}).AddTo(this);


		// Each pass starts its own five-second timer; if a button already closed the dialog, the
		// flag turns the timed close into a no-op.
		bossRunner.PassedBoss
			.Where(p => p && !levelRunner.BypassStarChallenge.Value)
			.Do(p => { uiState.MenuOpen.Value = Menu.BossComplete; m_closingBossComplete = false; })
			.SelectMany(_ => Observable.Timer(TimeSpan.FromSeconds(5.0)))
			.Subscribe(_ =>
			{
				SkipBossCompleteSequence();
			}).AddTo(this);

		// Read once here, so a later gender change does not alter the voice lines.
		string genderPrefix = player.Avatar.gender == Avatar.Gender.FEMALE ? "Female" : "Male";

		bossRunner.PassedBoss
			.Where(p => p && !levelRunner.BypassStarChallenge.Value)
			.Subscribe(_ =>
			{
				AudioController.Instance.QueueEvent(new AudioEvent(genderPrefix + "Laugh", AUDIOEVENTACTION.Play));
			}).AddTo(this);

		bossRunner.PassedBoss
			.Where(p => !p && !levelRunner.BypassStarChallenge.Value)
			.Subscribe(_ =>
			{
				AudioController.Instance.QueueEvent(new AudioEvent(genderPrefix + "Okay", AUDIOEVENTACTION.Play));
			}).AddTo(this);

		// A fight left through focus loss opens no fail dialog, though the fail voice line above
		// still plays.
		bossRunner.PassedBoss
			.Where(p => !p && !levelRunner.LeftBossFight.Value && !levelRunner.BypassStarChallenge.Value)
			.Do(p => { uiState.MenuOpen.Value = Menu.BossLevelFail; m_closingBossComplete = false; })
			.SelectMany(_ => Observable.Timer(TimeSpan.FromSeconds(5.0)))
			.Subscribe(_ =>
			{
				CloseBossFailDialog();
			}).AddTo(this);


		game.Viewers.Select(viewers => BigString.ToString(viewers.Floor(2), 2))
			.DistinctUntilChanged()
			.SubscribeToText(ViewerText)
			.AddTo(this);


		// The focus-loss exit is bound only after tutorial step 11, and only once.
		player.TutorialStep
			.Where(ts => ts >= 11)
			.Take(1)
			.Subscribe(_ => { bindExitingBossLevelFromFocusLost(); }).AddTo(this);

		// Random.Range with ints excludes the upper bound, so the suffix is 1 to 5.
		bossRunner.PassedBoss
			.Where(p => p && !levelRunner.BypassStarChallenge.Value)
			.Select(_ => locService.Text("Bossfight.Win.comment" + UnityEngine.Random.Range(1,6)))
			.SubscribeToText(CompleteCommentText)
			.AddTo(this);

		bossRunner.PassedBoss
			.Where(p => !p && !levelRunner.BypassStarChallenge.Value)
			.Select(_ => locService.Text("Bossfight.Advice.comment" + UnityEngine.Random.Range(1,6)))
			.SubscribeToText(FailAdviceText)
			.AddTo(this);

		bossRunner.PassedBoss
			.Where(p => !p && !levelRunner.BypassStarChallenge.Value)
			.Select(_ => locService.Text("Bossfight.Lose.comment1"))
			.SubscribeToText(FailCommentText)
			.AddTo(this);
	}

	private void bindExitingBossLevelFromFocusLost()
	{
		// Only a pause that arrives while the active boss menu is open leaves the fight.
		applicationStateService.StateTransition
		.Where(t => uiState.MenuOpen.Value == Menu.BossActive)
		.Where(t => t.newState == ApplicationStateTransition.State.PAUSED)
		.Subscribe(_ =>
		{
			ExitBossLevelFocusLost();
		}).AddTo(this);
	}

	void ExitBossLevelFocusLost()
	{
		// Set before going back, so a later failed result skips the fail dialog.
		levelRunner.LeftBossFight.Value = true;
		GoBackFromBossLevel();
	}

	public void ExitBossLevel()
	{
		// Through the timer subscription above, this also refills the opponent bar: (d − 0) / d =
		// 1.
		bossRunner.BossTimer.Value = 0.0f;
	}

	/// <summary>
	/// Unlike the fail dialog, closing the win dialog only resets the UI after the 0.5 s exit
	/// animation and does not change level.
	/// </summary>
	public void SkipBossCompleteSequence()
	{
		if (!m_closingBossComplete)
		{
			m_closingBossComplete = true;
			BossCompleteAnimator.SetTrigger("BossCompleteExit");
			VignetteAnimator.SetTrigger("BGVignetteExit");
			Observable.Timer(TimeSpan.FromSeconds(0.5))
			.Subscribe(_ =>
			{
				ExitBossUIState();
			}).AddTo(this);
		}
	}

	public void CloseBossFailDialog()
	{
		if (!m_closingBossComplete)
		{
			m_closingBossComplete = true;
			BossFailedAnimator.SetTrigger("BossFailedExit");
			VignetteAnimator.SetTrigger("BGVignetteExit");
			Observable.Timer(TimeSpan.FromSeconds(0.5))
			.Subscribe(_ =>
		{
				// Checked after the delay, so nothing moves if the level is no longer a boss level
				// by then.
				if (levelRunner.CurrentData.Value.Type == LevelType.boss)
				{
					GoBackFromBossLevel();
				}
			}).AddTo(this);
		}
	}

	void GoBackFromBossLevel()
	{
		// The UI is reset first, then the level moves back and the stage is marked active.
		ExitBossUIState();
		levelRunner.goBackToEndOfPreviousLevelFromBoss();
		levelRunner.StageActivated.Value = true;
	}

	private void ExitBossUIState()
	{
		SceneContentAnimator.SetTrigger("SceneIdle");
		uiState.MenuOpen.Value = Menu.None;
	}
}
