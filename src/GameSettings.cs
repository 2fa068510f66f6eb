using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System.Linq;
using Internationalization;
using Big;
using I2.Loc;


/// <summary>
/// All instance fields are public so the loader below can assign them; constants and static members
/// are fixed at build time and cannot be overridden remotely.
/// </summary>
[Serializable]
public class GameSettings : BaseSettings
{
	// NOTE: this should be false for production builds for performance reasons!
	public bool DebugBuild = false;

	// don't touch these hardcoded constants unless you know what you are doing!
	// be aware that changing these might break loading saved games of existing players!
	public const long SAVE_FILE_VERSION = 19;
	public const long AVATAR_VERSION = 19;	// used to bump sprite id on client
	public const long DATA_VERSION = 1;
	public const bool MANAGE_ANDROID_PERSISTENT_DATA_PATH = false;	// does the game need to manage the transfer of data files to the Persistent Data Path on Android or do we dump them there at build time?
	public const bool OVERRIDE_UTC_WITH_LOCAL_TIME = false;	// overridng *Date.Now.ToTimestamp()* with backend time is a custom in place because *DateTime.UtcNow* is twice as slow on Android as the rest of the platforms. Be aware of the side-effects, though as there seem to be discrepancies between the local times on iPhone and Android!

	public const float LIKESTREAM_PARTICLE_EMISSION_COEFFICIENT = 0.00025f;
	public const int DISPLAY_NAME_MAX_LENGTH = 15;

	/// <summary>
	/// A boss level comes every 20 levels, e.g. levels 20, 40, 60.
	/// </summary>
	public const long BOSS_LEVEL_INTERVAL = 20;
	public const int PRESTIGE_BOSS_REQ = 6;

	public const int MAX_SKILL_CHARGE_ROUNDS = 1;

	// Pinch zoom related config
	public const float PINCH_ZOOM_SPEED = 0.0015f;
	public const float PINCH_ZOOM_MIN = 0.3f;
	public const float PINCH_ZOOM_MAX = 1.7f;
	public const float PINCH_ZOOM_DEFAULT = 1f;


	public const int PRESTIGE_HISTORY_LENGTH = 20; // Number of prestiges, to keep in prestige history

	public string PlayFabTitleId {
		get { return "YOUR_PLAYFAB_TITLE_ID"; }
	}

	public string PlayFabUrl {
		get { return "https://" + this.PlayFabTitleId + ".playfabapi.com/Client/"; }
	}

	/// <summary>
	/// Forwards to the field below, so a remote TimeServiceUrl also changes this value.
	/// </summary>
	public string ITimeServiceUrl {
		get { return TimeServiceUrl; }
	}

	public bool IsDebug {
		get { return DebugBuild; }
	}

    public string UnityAdsAppId
    {
        get { return "YOUR_UNITY_ADS_APP_ID"; }
    }

	public string AdColonyZoneId {
		get { return "YOUR_ADCOLONY_ZONE_ID"; }
	}

	public string AdColonyAppId {
		get { return "YOUR_ADCOLONY_APP_ID"; }
	}

    public bool AdOrientationLandscape
    {
        get { return false; }   // just as a reference, to reach it later on
    }   

    public string AdColonyAppVersion {
		get { return "version:1.0,store:google"; }
	}


	public string VungleIOSAppId {
		get { return "YOUR_VUNGLE_IOS_APP_ID"; }
	}

	public string VungleAndroidAppId {
		get { return "YOUR_VUNGLE_ANDROID_APP_ID"; }
	}

	/// <summary>
	/// Depends on DebugBuild, which the remote JSON can flip, so the id can change after settings
	/// load.
	/// </summary>
	public string VintraAppId {
		get {
			if (DebugBuild)
				return "YOUR_VINTRA_DEBUG_APP_ID" ;
			return "YOUR_VINTRA_APP_ID";
		}
	}

	public string FBAudienceNetworkID {
		get {
			return "YOUR_FB_AUDIENCE_NETWORK_ID";
		}
	}

	public string AdMobAdsAppId {
		get {
			return "YOUR_ADMOB_APP_ID";
		}
	}

	public string AdMobAdUnitId {
		get {
			return "YOUR_ADMOB_AD_UNIT_ID";
        }
	}


	public string AppsFlyerAppId {
		get { return Application.identifier; }
	}

	/// <summary>
	/// The iOS value on iOS, the Android value elsewhere.
	/// </summary>
	public string MinimumSupportedVersion {
#if UNITY_IOS
		get { return MinimumSupportedVersionIos; }
#else
		get { return MinimumSupportedVersionAndroid; }
#endif
	}


	/// <summary>
	/// Durations here are in seconds: 4 * 60 * 60 is 14400, i.e. four hours; the max of 20 hours
	/// allows four extensions beyond the first period.
	/// </summary>
	public float CatDuration = 4 * 60 * 60;
    public float CatExtendTime = 4 * 60 * 60;
    public float CatMaxDuration = 20 * 60 * 60;
    
	public float CatRewardAddedCoinsCoefficient = 1f;
	public float CatRewardAddedLikesCoefficient = 1f;
	public float CatRewardAddedFollowersCoefficient = 0.02f;
	public float CatRewardSkillCharges = 1;
	public float CatRewardAddedGems = 10;
	public long CatRewardMaxFollowers = 200;

	/// <summary>
	/// One day in seconds, 86400.
	/// </summary>
	public float RideDuration = 1 * 60 * 60 * 24;
	public float MaxClothLikeBonusX = 10f;	// upper limit on cloth like bonus
    public float StoryMiddleTriggerMultiplier = 0.6f;    // STARS-1042: Request story middle to show up because we prolonged so much the story start dialog delay to show the first pegasus video
    public float StoryTierCooldown = 72000;   // STARW-991: Slow down story tier shows

	/// <summary>
	/// 444e99 is 4.44e101, far past the range of long, hence BigDouble.
	/// </summary>
	public BigDouble CoinUpgradeInitialCost = new BigDouble(444e99);
	public float CoinUpgradeCostMultiplier = 1;
	public long MilestoneCycleInterval = 100;

	public float PrestigeProfitMultiplierBasePercentage = 5;
	public int PrestigePointFormulaIntersect = -1120;
	public long PrestigePointFormulaStep = 200;


	// STARS-1122: Star challenge prestige bonus
	public float PrestigeStarChallengeBonusMultiplier = 5;  // percentage points
	public int PrestigeStarChallengeBonusIntersect = -200;  // percentage points
	public float PrestigeStarChallengeBonusExponent = 1.6f;  // percentage points

	public int FirstUnlockNumberForReview = 3;  // STARS-1045: Introduce a new repetition threshold for HoH unlocks for requesting reviews
	public int DelayInUnlocksForReview = 5;  // STARS-1045: Introduce a new repetition threshold for HoH unlocks for requesting reviews

	public int FirstUnlockNumberForiOSNativeReview = 3;  // STARS-1262: first hoh to ask for the better ios native review
	public int DelayInUnlocksForiOSNativeReview = 50;  // STARS-1262: repetition frequency to ask for the better ios native review

	public int DelayInAdsForNotificationPermission = 30;


	public BigDouble InitialCoinsAfterPrestige = 100;
	// STARS-591 Cross-promote other apps
	public string XPromotedApp = "FARMAWAY";
	public string FacebookPage = "https://www.facebook.com/starawaygame";
	public string FacebookPageID = "YOUR_FACEBOOK_PAGE_ID";

	public float FriendBonusX = 0.02f;		// value per friend that you add for the menu
	public float MaxFriendBonusX = 10f;		// limit the bonus with this upper limit

	public string MinimumSupportedVersionIos = "0.1";
	public string MinimumSupportedVersionAndroid = "0.1";

	public int MinimumAcceptedVersion = 1; // reserved for a version filter on the cloud side

	public string IosUpdateUrl = "itms-apps://itunes.apple.com/app/id1192330031";
	public string AndroidUpdateUrl = "market://details?id=com.selnevan.life";

	public string PrivacyPolicyUrl = "http://www.games.example/privacypolicy";
	public string TermsOfServiceUrl = "http://www.games.example/termsofservice";


	/// <summary>
	/// 72000 seconds, twenty hours.
	/// </summary>
	public float GoalCooldown = 20 * 60 * 60;
	public long GoalMinCoins = 1000;
	public long GoalMinLikes = 1000;
	public long GoalMinFollowers = 3;	// minimum number of followers that we need to complete a Daily Bonus

	/// <summary>
	/// With 3, one in every three goal triggers gives a cloth or activity reward.
	/// </summary>
	public int GoalClothOrActivityRewardInterval = 3;	// 1 in N triggers this, where N = GoalClothOrActivityRewardInterval

	public int MegaGoalGemRewardAmount = 20;
	public float MegaGoalCoinMultiplierAmount = 5;
	/// <summary>
	/// Evaluates to 0.4.
	/// </summary>
	public float MegaGoalLikeMultiplierAmount = 0.1f * 4.0f;

	public int MiniGoalGemRewardAmount = 2;
	public float MiniGoalCoinMultiplierAmount = 8;


    public string CloudSyncUrl = "https://cloudsync.example/";
    public string FacebookAppId = string.Empty;

	public string TimeServiceUrl = "https://cloudsync.example/time";
	public int SaveThrottleSeconds = 2;

	public float TappingIntensityIncrement = 0.01f;

	public float LikeGradient = 1500;	// formula constants
	public float LikeExponent = 1.04f;	// should be close to 1
	public float LikeIntersect = -5500;

	// STARS-884: Abolish LikesPerSec from the likestream formula
	public float CoinsPerLike = 0.1f;	// exchange rate, one like equals this number of coins

	/// <summary>
	/// This field is never read from the remote JSON, so it can only change with a build.
	/// </summary>
	public float IdleCoinMultiplier = 1;	// same as CoinsPerLike, but applies to the floating likes when the game is idle vs tap likes. for balancing reasons it's a totally separate parameter

	public float MinimumLikesPerTap = 0.1f;		// STARS-821: Minimum Income feature

	/// <summary>
	/// The same factor scales requirement and reward, so changing one without the other shifts the
	/// active versus idle balance.
	/// </summary>
	public float BossLevelLikeReqMultiplier = 4;    // BossLevel likeRequirement multiplies the usual so that it requires active taps to complete. reward multiplies by the same factor not to deteriorate the active/idle balance
	public int BossLevelDurationSeconds = 30;       // BossLevel has this much seconds to progress(by taps) to the next level
    public float BossLevelCoinRewardMultiplier = 10; // Boss level coin reward is a multiplier of the normal level coin reward, to boost early bosslevel income

    public int StagesInNormalLevels = 1;

	public int TutorialGemRewardAmount = 100;

	public int DisplayedGlobalLeaderboardEntries = 10;
	public int DisplayedFriendLeaderboardEntries = 50;

	public List<string> Segments = new List<string>();

	// Configuring the offset of floating particles per tap.
	// Default positions can be set for particle types.
	// Altering the default values can help with cases when visual bugs happen in the floating particles on mobile devices.
	// Restriction to not go too close to the edges as the default value and mainly for the offset can make particles stick to the screen
	public static Vector2 MAX_TAP_LIKE_PARTICLE_OFFSET = new Vector2(0.7f, 0.3f);

	public bool FirebaseAnalyticsEnabled = true;

	// Configuring the swipe distance for one tap.
	// This can help to configure how many taps do we want to count per swipe.
	// Default value: 3f
	public float SwipeDistancePerTap = 3.0f;

	// Configuring cooldown time for RenameAvatar functionality
	// after this cooldown finished we can use it again after clicking on the pen
	// we change it depending on server time not local one.
	public int RenameAvatarCooldownMinutes = 60 * 24;  // daily

	// Tap skill configuration
	// keys: 1 = shine, 2 = meteor, 3 = freezelevel, 4 = freezetime
	public List<int> SkillUnlockLevels = new List<int> { 41, 61, 121, 241 };
	/// <summary>
	/// Indexes match SkillUnlockLevels: index 0 is shine, 3 is freezetime, so shine lasts 8 and
	/// cools down 150.
	/// </summary>
	public List<int> SkillDurations = new List<int> { 8, 3, 12, 4 };
	public List<int> SkillCooldowns = new List<int> { 150, 400, 800, 1200 };
	public List<float> SkillLPSMultipliers = new List<float>{ 6f, 9f, 10f, 16f };
	public List<float> SkillTapMultipliers = new List<float>{ 1.5f, 1.5f, 1.5f, 1.5f };	// tap multipliers of skills
	public float SkillIntervalMultiplier = 0.7f;	// how quick should the skill icon animation be
    

	/* sample format:
	* key: the unique name of the promoted app's package, value: store url */
	public List<string> XPromotedApps = new List<string>{ "FA", "CA", "BA" };
	/// <summary>
	/// Seconds between promo refreshes.
	/// </summary>
	public int XPromoDuration = 60;	// X promo should be refreshed this often, in seconds

	public float TapBoostInitialPrice = 1.4f;                   // Dynamic Manager 1 - equalize balance between automatic and manual progress

	public float TapBoostPriceMultiplier = 1.4f;
	public BigDouble TapBoostInitialProfit = 0.08f;
	public float CoStarActiveMultiplier = 2;                   // Dynamic Manager 1 - costar feature
	/// <summary>
	/// 1 * 60 * 60 * 4 is 14400 seconds, four hours.
	/// </summary>
	public long CoStarActivationSeconds = 1 * 60 * 60 * 4;

	public float BossLevelBypassThresholdSeconds = 1f;				// in order to bypass a like requirement of the BossLevel the user has to be idling for at least this amount and then click on the portal
	
	/// <summary>
	/// 15 * 60 is 900 seconds.
	/// </summary>
	public int LeaderboardRefreshIntervalSeconds = 15 * 60;              // the leaderboards will be cached for this long

	public bool DisplayLeaderboardFlags = true;						// show country flags on the leaderboard?

	public bool LevelProgressionOn = true;

	/// <summary>
	/// Builds a fresh instance and fills it, so fields this loader skips (IdleCoinMultiplier,
	/// RideDuration aside, TapBoost values aside) hold their field initialisers rather than the
	/// defaults object's values.
	/// </summary>
	public static GameSettings JSONToSettings(JSONObject j, GameSettings defaults)
	{
		GameSettings settings = new GameSettings();
		JSONToSettings(settings, j, defaults);
		return settings;
	}

	/// <summary>
	/// Every listed field is overwritten in place: from the JSON when the key is present, otherwise
	/// from the defaults instance. Fields not listed here, such as XPromoDuration's neighbours only
	/// read in code, CatRewardMaxFollowers aside, keep whatever the passed settings object already
	/// held.
	/// </summary>
	public static GameSettings JSONToSettings(GameSettings settings, JSONObject j, GameSettings defaults)
	{
		// Defaults are passed as lambdas, so a defaults value is read only when its key is absent.
		settings.DebugBuild = JSONExtracting.asBool(j, "DebugBuild", () => defaults.DebugBuild);

		settings.CatDuration = JSONExtracting.asFloat(j, "CatDuration", () => defaults.CatDuration);
		settings.CatExtendTime = JSONExtracting.asFloat(j, "CatExtendTime", () => defaults.CatExtendTime);
		settings.CatMaxDuration = JSONExtracting.asFloat(j, "CatMaxDuration", () => defaults.CatMaxDuration);
		settings.CatRewardAddedFollowersCoefficient = JSONExtracting.asFloat(j, "CatRewardAddedFollowersCoefficient", () => defaults.CatRewardAddedFollowersCoefficient);
		settings.CatRewardAddedGems = JSONExtracting.asFloat(j, "CatRewardAddedGems", () => defaults.CatRewardAddedGems);
		settings.CatRewardAddedCoinsCoefficient = JSONExtracting.asFloat(j, "CatRewardAddedCoinsCoefficient", () => defaults.CatRewardAddedCoinsCoefficient);
		settings.CatRewardAddedLikesCoefficient = JSONExtracting.asFloat(j, "CatRewardAddedLikesCoefficient", () => defaults.CatRewardAddedLikesCoefficient);
		settings.CatRewardSkillCharges = JSONExtracting.asFloat(j, "CatRewardSkillCharges", () => defaults.CatRewardSkillCharges);
		settings.CatRewardMaxFollowers = JSONExtracting.asLong(j, "CatRewardMaxFollowers", () => defaults.CatRewardMaxFollowers);

		settings.RideDuration = JSONExtracting.asFloat(j, "RideDuration", () => defaults.RideDuration);
		settings.MaxClothLikeBonusX = JSONExtracting.asFloat(j, "MaxClothLikeBonusX", () => defaults.MaxClothLikeBonusX);
		settings.StoryMiddleTriggerMultiplier = JSONExtracting.asFloat(j, "StoryMiddleTriggerMultiplier", () => defaults.StoryMiddleTriggerMultiplier);
		settings.StoryTierCooldown = JSONExtracting.asFloat(j, "StoryTierCooldown", () => defaults.StoryTierCooldown);

		settings.CoinUpgradeInitialCost = JSONExtracting.asBigDouble(j, "CoinUpgradeInitialCost", () => defaults.CoinUpgradeInitialCost);
		settings.CoinUpgradeCostMultiplier = JSONExtracting.asFloat(j, "CoinUpgradeCostMultiplier", () => defaults.CoinUpgradeCostMultiplier);
		settings.MilestoneCycleInterval = JSONExtracting.asLong(j, "MilestoneCycleInterval", () => defaults.MilestoneCycleInterval);

		settings.PrestigeProfitMultiplierBasePercentage = JSONExtracting.asFloat(j, "PrestigeProfitMultiplierBasePercentage", () => defaults.PrestigeProfitMultiplierBasePercentage);
		settings.PrestigePointFormulaIntersect = JSONExtracting.asInt(j, "PrestigePointFormulaIntersect", () => defaults.PrestigePointFormulaIntersect);
		settings.PrestigePointFormulaStep = JSONExtracting.asLong(j, "PrestigePointFormulaStep", () => defaults.PrestigePointFormulaStep);
		settings.PrestigeStarChallengeBonusMultiplier = JSONExtracting.asFloat(j, "PrestigeStarChallengeBonusMultiplier", () => defaults.PrestigeStarChallengeBonusMultiplier);
		settings.PrestigeStarChallengeBonusIntersect = JSONExtracting.asInt(j, "PrestigeStarChallengeBonusIntersect", () => defaults.PrestigeStarChallengeBonusIntersect);
		settings.PrestigeStarChallengeBonusExponent = JSONExtracting.asFloat(j, "PrestigeStarChallengeBonusExponent", () => defaults.PrestigeStarChallengeBonusExponent);

		settings.FirstUnlockNumberForReview = JSONExtracting.asInt(j, "FirstUnlockNumberForReview", () => defaults.FirstUnlockNumberForReview);
		settings.DelayInUnlocksForReview = JSONExtracting.asInt(j, "DelayInUnlocksForReview", () => defaults.DelayInUnlocksForReview);
		settings.FirstUnlockNumberForiOSNativeReview = JSONExtracting.asInt(j, "FirstUnlockNumberForiOSNativeReview", () => defaults.FirstUnlockNumberForiOSNativeReview);
		settings.DelayInUnlocksForiOSNativeReview = JSONExtracting.asInt(j, "DelayInUnlocksForiOSNativeReview", () => defaults.DelayInUnlocksForiOSNativeReview);
		settings.DelayInAdsForNotificationPermission = JSONExtracting.asInt(j, "DelayInAdsForNotificationPermission", () => defaults.DelayInAdsForNotificationPermission);

		settings.InitialCoinsAfterPrestige = JSONExtracting.asBigDouble(j, "InitialCoinsAfterPrestige", () => defaults.InitialCoinsAfterPrestige);
		settings.XPromotedApp = JSONExtracting.asString(j, "XPromotedApp", () => defaults.XPromotedApp);
		settings.FacebookPage = JSONExtracting.asString(j, "FacebookPage", () => defaults.FacebookPage);
		settings.FacebookPageID = JSONExtracting.asString(j, "FacebookPageID", () => defaults.FacebookPageID);

		settings.FriendBonusX = JSONExtracting.asFloat(j, "FriendBonusX", () => defaults.FriendBonusX);
		settings.MaxFriendBonusX = JSONExtracting.asFloat(j, "MaxFriendBonusX", () => defaults.MaxFriendBonusX);

		settings.MinimumSupportedVersionIos = JSONExtracting.asString(j, "MinimumSupportedVersionIos", () => defaults.MinimumSupportedVersionIos);
		settings.MinimumSupportedVersionAndroid = JSONExtracting.asString(j, "MinimumSupportedVersionAndroid", () => defaults.MinimumSupportedVersionAndroid);
		settings.MinimumAcceptedVersion = JSONExtracting.asInt(j, "MinimumAcceptedVersion", () => defaults.MinimumAcceptedVersion);
		settings.IosUpdateUrl = JSONExtracting.asString(j, "IosUpdateUrl", () => defaults.IosUpdateUrl);
		settings.AndroidUpdateUrl = JSONExtracting.asString(j, "AndroidUpdateUrl", () => defaults.AndroidUpdateUrl);
		settings.PrivacyPolicyUrl = JSONExtracting.asString(j, "PrivacyPolicyUrl", () => defaults.PrivacyPolicyUrl);
		settings.TermsOfServiceUrl = JSONExtracting.asString(j, "TermsOfServiceUrl", () => defaults.TermsOfServiceUrl);

		settings.GoalCooldown = JSONExtracting.asFloat(j, "GoalCooldown", () => defaults.GoalCooldown);
		settings.GoalMinCoins = JSONExtracting.asLong(j, "GoalMinCoins", () => defaults.GoalMinCoins);
		settings.GoalMinLikes = JSONExtracting.asLong(j, "GoalMinLikes", () => defaults.GoalMinLikes);
		settings.GoalMinFollowers = JSONExtracting.asLong(j, "GoalMinFollowers", () => defaults.GoalMinFollowers);
		settings.GoalClothOrActivityRewardInterval = JSONExtracting.asInt(j, "GoalClothOrActivityRewardInterval", () => defaults.GoalClothOrActivityRewardInterval);

		settings.MegaGoalGemRewardAmount = JSONExtracting.asInt(j, "MegaGoalGemRewardAmount", () => defaults.MegaGoalGemRewardAmount);
		settings.MegaGoalCoinMultiplierAmount = JSONExtracting.asFloat(j, "MegaGoalCoinMultiplierAmount", () => defaults.MegaGoalCoinMultiplierAmount);
		settings.MegaGoalLikeMultiplierAmount = JSONExtracting.asFloat(j, "MegaGoalLikeMultiplierAmount", () => defaults.MegaGoalLikeMultiplierAmount);
		settings.MiniGoalGemRewardAmount = JSONExtracting.asInt(j, "MiniGoalGemRewardAmount", () => defaults.MiniGoalGemRewardAmount);
		settings.MiniGoalCoinMultiplierAmount = JSONExtracting.asFloat(j, "MiniGoalCoinMultiplierAmount", () => defaults.MiniGoalCoinMultiplierAmount);

		settings.CloudSyncUrl = JSONExtracting.asString(j, "CloudSyncUrl", () => defaults.CloudSyncUrl);
		settings.TimeServiceUrl = JSONExtracting.asString(j, "TimeServiceUrl", () => defaults.TimeServiceUrl);
		settings.SaveThrottleSeconds = JSONExtracting.asInt(j, "SaveThrottleSeconds", () => defaults.SaveThrottleSeconds);
		settings.FacebookAppId = JSONExtracting.asString(j, "FacebookAppId", () => defaults.FacebookAppId);

		settings.TappingIntensityIncrement = JSONExtracting.asFloat(j, "TappingIntensityIncrement", () => defaults.TappingIntensityIncrement);
		settings.LikeGradient = JSONExtracting.asFloat(j, "LikeGradient", () => defaults.LikeGradient);
		settings.LikeExponent = JSONExtracting.asFloat(j, "LikeExponent", () => defaults.LikeExponent);
		settings.LikeIntersect = JSONExtracting.asFloat(j, "LikeIntersect", () => defaults.LikeIntersect);
		settings.CoinsPerLike = JSONExtracting.asFloat(j, "CoinsPerLike", () => defaults.CoinsPerLike);
		settings.MinimumLikesPerTap = JSONExtracting.asFloat(j, "MinimumLikesPerTap", () => defaults.MinimumLikesPerTap);

		settings.BossLevelLikeReqMultiplier = JSONExtracting.asFloat(j, "BossLevelLikeReqMultiplier", () => defaults.BossLevelLikeReqMultiplier);
		settings.BossLevelDurationSeconds = JSONExtracting.asInt(j, "BossLevelDurationSeconds", () => defaults.BossLevelDurationSeconds);
		settings.BossLevelCoinRewardMultiplier = JSONExtracting.asFloat(j, "BossLevelCoinRewardMultiplier", () => defaults.BossLevelCoinRewardMultiplier);
		settings.StagesInNormalLevels = JSONExtracting.asInt(j, "StagesInNormalLevels", () => defaults.StagesInNormalLevels);
		settings.TutorialGemRewardAmount = JSONExtracting.asInt(j, "TutorialGemRewardAmount", () => defaults.TutorialGemRewardAmount);

		settings.DisplayedGlobalLeaderboardEntries = JSONExtracting.asInt(j, "DisplayedGlobalLeaderboardEntries", () => defaults.DisplayedGlobalLeaderboardEntries);
		settings.DisplayedFriendLeaderboardEntries = JSONExtracting.asInt(j, "DisplayedFriendLeaderboardEntries", () => defaults.DisplayedFriendLeaderboardEntries);

		// Segments are read from the keys of a JSON object, not from array items; an array or a
		// value under this key yields its key list rather than its contents.
		settings.Segments = JSONExtracting.asCustom<List<string>>(j, "Segments", segments => segments.keys, () => defaults.Segments);

		settings.FirebaseAnalyticsEnabled = JSONExtracting.asBool(j, "FirebaseAnalyticsEnabled", () => defaults.FirebaseAnalyticsEnabled);
		settings.SwipeDistancePerTap = JSONExtracting.asFloat(j, "SwipeDistancePerTap", () => defaults.SwipeDistancePerTap);
		settings.RenameAvatarCooldownMinutes = JSONExtracting.asInt(j, "RenameAvatarCooldownMinutes", () => defaults.RenameAvatarCooldownMinutes);

		// Each skill list replaces the default as a whole, and items are read by index, so a
		// remote array shorter than four entries leaves later skills without a value; keep all
		// five skill lists the same length and in the shown order.
		settings.SkillUnlockLevels = JSONExtracting.asCustom<List<int>>(j, "SkillUnlockLevels", arr => arr.list.Select(item => (int)item.i).ToList(), () => defaults.SkillUnlockLevels);
		settings.SkillDurations = JSONExtracting.asCustom<List<int>>(j, "SkillDurations", arr => arr.list.Select(item => (int)item.i).ToList(), () => defaults.SkillDurations);
		settings.SkillCooldowns = JSONExtracting.asCustom<List<int>>(j, "SkillCooldowns", arr => arr.list.Select(item => (int)item.i).ToList(), () => defaults.SkillCooldowns);
		// The multiplier lists read the float part of each item and the integer lists read the
		// integer part, so numbers must suit the list they fill.
		settings.SkillLPSMultipliers = JSONExtracting.asCustom<List<float>>(j, "SkillLPSMultipliers", arr => arr.list.Select(item => (float)item.f).ToList(), () => defaults.SkillLPSMultipliers);
		settings.SkillTapMultipliers = JSONExtracting.asCustom<List<float>>(j, "SkillTapMultipliers", arr => arr.list.Select(item => (float)item.f).ToList(), () => defaults.SkillTapMultipliers);
		settings.SkillIntervalMultiplier = JSONExtracting.asFloat(j, "SkillIntervalMultiplier", () => defaults.SkillIntervalMultiplier);

		// Only the keys of the remote object are kept, so any store urls given as values are
		// dropped; the defaults hold bare keys with no urls.
		settings.XPromotedApps = JSONExtracting.asCustom<List<string>>(j, "XPromotedApps", apps => apps.keys, () => defaults.XPromotedApps);
		settings.XPromoDuration = JSONExtracting.asInt(j, "XPromoDuration", () => defaults.XPromoDuration);

		settings.TapBoostInitialPrice = JSONExtracting.asFloat(j, "TapBoostInitialPrice", () => defaults.TapBoostInitialPrice);
		settings.TapBoostInitialProfit = JSONExtracting.asBigDouble(j, "TapBoostInitialProfit", () => defaults.TapBoostInitialProfit);
		settings.TapBoostPriceMultiplier = JSONExtracting.asFloat(j, "TapBoostPriceMultiplier", () => defaults.TapBoostPriceMultiplier);
		settings.CoStarActiveMultiplier = JSONExtracting.asFloat(j, "CoStarActiveMultiplier", () => defaults.CoStarActiveMultiplier);
		settings.CoStarActivationSeconds = JSONExtracting.asLong(j, "CoStarActivationSeconds", () => defaults.CoStarActivationSeconds);

		settings.BossLevelBypassThresholdSeconds = JSONExtracting.asFloat(j, "BossLevelBypassThresholdSeconds", () => defaults.BossLevelBypassThresholdSeconds);
		settings.LeaderboardRefreshIntervalSeconds = JSONExtracting.asInt(j, "LeaderboardRefreshIntervalSeconds", () => defaults.LeaderboardRefreshIntervalSeconds);
		settings.DisplayLeaderboardFlags = JSONExtracting.asBool(j, "DisplayLeaderboardFlags", () => defaults.DisplayLeaderboardFlags);
		settings.LevelProgressionOn = JSONExtracting.asBool(j, "LevelProgressionOn", () => defaults.LevelProgressionOn);

		return settings;
	}

}
