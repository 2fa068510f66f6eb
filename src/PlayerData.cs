/*
 * Holds the player's game state, mostly as reactive properties and collections that services
 * subscribe to. Offer state lives here: OfferService restores CurrentOfferIDs at startup, counts
 * OfferTimer down, and treats a timer above zero as an offer running. It also skips any offer
 * whose clothing is in OwnedItems. Fields start at the defaults shown, and the constructor hands
 * the current UTC ticks to the base class.
 */
using System.Collections.Generic;
using Big;
using UniRx;

public class PlayerData:BaseData {
    public Dictionary<string, FBPlayer> FBPlayers;
    public bool SocialPlatformPermissionState;

    public Dictionary<int, PlayerGoalState> PlayerGoalStates;
    public long PlayFabUserDataVersion;

    public ReadOnlyReactiveProperty<string> StreamingTheme;
    public double LPLN;
    public long LPLX;
    public int LPSC;
    public int PPFI;
    public long PPFS;

    public float TEPSN;
    public long TEPSX;
    public int SCBI;
    public float SCBM;
    public float SCBE;

    /// <summary>
    /// Coins and PrestigeLikes feed OfferResourceItem's live reward text.
    /// </summary>
    public BigDoubleReactiveProperty Coins = new BigDoubleReactiveProperty(0);
    public BigDoubleReactiveProperty BufferedLikes = new BigDoubleReactiveProperty(0);
    public LongReactiveProperty Gems = new LongReactiveProperty(0);
    public IntReactiveProperty Followers = new IntReactiveProperty(0);
    /// <summary>
    /// OfferService reacts to every change of Location, and to its current value when it
    /// subscribes.
    /// </summary>
    public StringReactiveProperty Location = new StringReactiveProperty();

    public BigDoubleReactiveProperty PrestigeLikes = new BigDoubleReactiveProperty(0);

    public BigDoubleReactiveProperty LifetimeLikes = new BigDoubleReactiveProperty(0);
    public LongReactiveProperty LifetimeGems = new LongReactiveProperty(0);
    public IntReactiveProperty LifetimeAgentsUnlocked = new IntReactiveProperty(0);
    public IntReactiveProperty LifetimeCats = new IntReactiveProperty(0);
    public IntReactiveProperty LifeTimeInvested = new IntReactiveProperty(0);
    public IntReactiveProperty LifeTimeBossesBeat = new IntReactiveProperty(0);

    /// <summary>
    /// OfferService compares this with LastOfferBoughtPrestiges and requires it above zero for
    /// location offers.
    /// </summary>
    public IntReactiveProperty PrestigesDone = new IntReactiveProperty(0);
    public IntReactiveProperty TutorialStep = new IntReactiveProperty(0);

    /// <summary>
    /// Its LevelNumber reaching 30 can open the first offer set.
    /// </summary>
    public Level Level = new Level();
    public ReactiveCollection<Avatar> PrestigeBosses = new ReactiveCollection<Avatar>();
    public PublicPlayerData NextBoss= new PublicPlayerData();

    /// <summary>
    /// Starts at 1, not 0 like the other counters.
    /// </summary>
    public LongReactiveProperty MaxLevelAchieved = new LongReactiveProperty(1L);
    public LongReactiveProperty FriendsInvited = new LongReactiveProperty(0L);
    public ReactiveProperty<bool> HasSeenOrLikedFacebookPage = new ReactiveProperty<bool>(false);
    public ReactiveCollection<string> UnlockedAchievementIDs = new ReactiveCollection<string>();

    public string SocialPlatformPermissionAskedVersion = "none";

    public IntReactiveProperty CoinUpgrades = new IntReactiveProperty(0);

    // LivestreamUpgrades
    public FloatReactiveProperty CatTimer = new FloatReactiveProperty(0);
    public IntReactiveProperty CatRewardLevel = new IntReactiveProperty(0);
    public FloatReactiveProperty DurableCatMultiplier = new FloatReactiveProperty(1);
    public LongReactiveProperty TapInvestmentLevel = new LongReactiveProperty(1);

    // Agents
    public List<AgentState> AgentStates = new List<AgentState>();

    // AdBoosts
    public List<SlotState> SlotStates = new List<SlotState>();

    // CoStars
    public StringReactiveProperty CurrentCoStar = new StringReactiveProperty();
    public FloatReactiveProperty CoStarTimer = new FloatReactiveProperty();
    public BoolReactiveProperty HasSeenCharityPopup = new BoolReactiveProperty(false);

	// Player Goals
	public IntReactiveProperty PlayerGoalsCompleted = new IntReactiveProperty(0);
	public IntReactiveProperty PlayerGoalsClaimed = new IntReactiveProperty(0);
    public IntReactiveProperty PlayerGoalsRewardsClaimed = new IntReactiveProperty(0);

    // Mega Rewards
    public IntReactiveProperty PlayerGoalsMegaRewardStep = new IntReactiveProperty(-1);
    public StringReactiveProperty PlayerGoalMenuState = new StringReactiveProperty();

    // Store
    public ReactiveCollection<string> OwnedItems = new ReactiveCollection<string>();
    public ReactiveCollection<string> OwnedDurableBundleIDs = new ReactiveCollection<string>();

    /// <summary>
    /// Empty strings in this list are dropped by OfferService before the saved offers are restored.
    /// </summary>
    public ReactiveCollection<string> CurrentOfferIDs = new ReactiveCollection<string>();
    /// <summary>
    /// Seconds left on the current offer set; OfferService also subtracts the time spent away.
    /// </summary>
    public FloatReactiveProperty OfferTimer = new FloatReactiveProperty();

    public IntReactiveProperty StoryTier = new IntReactiveProperty(0);   // What was highest story value you've reached
    public FloatReactiveProperty StoryCooldown = new FloatReactiveProperty();
    public ReactiveCollection<string> StoriesSeen = new ReactiveCollection<string>();

    // Skill Tree
    public Dictionary<SkillSlot, SkillState> SkillStates = PlayerDataLoader.InitSkillStates();

    // Prestige Graph
    public ReactiveCollection<PrestigeEpisode> PrestigeHistory = new ReactiveCollection<PrestigeEpisode>();
    /// <summary>
    /// Starts at -1, so it differs from PrestigesDone (0) and offers are allowed before any
    /// purchase; OfferService blocks new offers while the two match.
    /// </summary>
    public ReactiveProperty<int> LastOfferBoughtPrestiges = new ReactiveProperty<int>(-1);

    // MiscSettings
    public ReactiveProperty<bool> PowerSaveOn = new ReactiveProperty<bool>(false);

    // User Creation
    public Avatar Avatar = new Avatar();

    public LongReactiveProperty LastNameChangeTimestamp = new LongReactiveProperty(0L);

    /// <summary>
    /// Built from a source that never emits, so it holds its default value until assigned directly.
    /// </summary>
    public ReactiveProperty<Dictionary<string, string>> PlayFabToFBIds = Observable.Never<Dictionary<string, string>>().ToReactiveProperty();

    /// <summary>
    /// Passes the creation time in UTC ticks on to BaseData.
    /// </summary>
    public PlayerData (long nowUtcTicks) : base(nowUtcTicks) {}
}
