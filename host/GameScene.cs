/*
 * Builds the game's object tree in code. Runtime objects hang under Root and templates sit under
 * the inactive Prefabs holder. Set fills each component's private serialized fields by name. The
 * constructor lays out the HUD, like stream, leaderboards, offers, levels and backdrop, gives
 * GameInstaller the settings and Root, and runs the SceneContext. Get resolves services from that
 * context's container. Boss and bundle-offer screens are switched by a subscription to
 * UIState.MenuOpen, which reads the menuScreens table that BuildLevels fills. Dispose destroys
 * both holders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Spine;
using Spine.Unity;
using UniRx;
using Zenject;

/// <summary>
/// The scene as Unity would hold it: the game's MonoBehaviours on their objects, with their serialized
/// references, and the SceneContext that runs GameInstaller. Prefabs lie under an inactive holder.
/// </summary>
public class GameScene : IDisposable
{
    /// <summary>
    /// Every built object except the templates hangs under Root. Find, Program's Report and the
    /// click command all search this tree, including inactive nodes.
    /// </summary>
    public readonly GameObject Root = new GameObject("Root");
    /// <summary>
    /// Kept outside Root, so templates parented here are never reported, clicked or found by name.
    /// </summary>
    public readonly GameObject Prefabs = new GameObject("Prefabs");
    public readonly SceneContext Context;

    public GameScene(GameSettings settings = null)
    {
        // Deactivated before any template is parented to it, so each template is inactive in
        // hierarchy from the moment it is created.
        Prefabs.SetActive(false);

        GameObject camera = Node("Main Camera", Root);
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        // A linear curve from (0,0) to (1,1): between the two keys it returns its input, so 0.25
        // gives 0.25.
        camera.AddComponent<Camera_SetOrthoSize>().zoomOutCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));

        GameObject hud = Node("Hud", Root);
        // Both openers watch Menu.Wardrobe and differ only in activeWhenOpen.
        Opener(Node("WardrobeControls", hud), true, Menu.Wardrobe);
        Opener(Node("StreamControls", hud), false, Menu.Wardrobe);

        Node("PerformanceManager", Root).AddComponent<PerformanceManager>().optionalObjects =
            new List<GameObject> { Node("CrowdLights", Root), Node("ConfettiFx", Root) };

        // The flight manager's icon template lives under Prefabs, and its target is the HUD likes
        // counter placed at world height 8.
        var flights = Set(Node("CollectFlights", hud).AddComponent<SlerpManager>(),
            ("iconPrefab", Node("LikeIcon", Prefabs)), ("hudTarget", Node("LikesCounter", hud, new Vector3(0, 8, 0)).transform));
        var collectSound = Node("CollectSound", Root).AddComponent<ToolkitClip>();
        collectSound.clipName = "Collect";
        GameObject likeStream = Node("LikeStream", Root);
        var particles = likeStream.AddComponent<ParticleSystem>();
        particles.startSpeed = new ParticleSystem.MinMaxCurve { constantMin = 0.5f, constantMax = 1.5f };
        particles.rateOverTime = 1;
        // Trigger slot 0 gets the sphere collider of TapCollector at world (0,3,0). The collector
        // built next receives this particle system together with the flight manager and the
        // Collect clip.
        particles.trigger.SetCollider(0, Node("TapCollector", Root, new Vector3(0, 3, 0)).AddComponent<SphereCollider>());
        Set(likeStream.AddComponent<ParticleCollector>(), ("ps", particles), ("slerp", flights), ("audioClip", collectSound));

        // Order matters here. BuildLevels looks up the BundleOfferScreen node that BuildOffers
        // makes, so swapping the two makes that lookup return null and the constructor throw.
        // BuildLevels also needs the like-stream particles built above.
        BuildLeaderboards(hud);
        BuildOffers(hud);
        BuildLevels(hud, particles);
        BuildBackdrop();

        GameObject context = Node("SceneContext", Root);
        // The installer gets Root and the settings before it joins the context. A null settings
        // argument becomes a fresh GameSettings.
        var installer = Set(context.AddComponent<GameInstaller>(), ("root", Root));
        installer.settings = settings ?? new GameSettings();
        Context = context.AddComponent<SceneContext>();
        Context.Installers.Add(installer);
        // Run comes after every node exists and before the Get call below, since Get resolves
        // through Context.Container.
        Context.Run();
        // The menu system outside this part shows each screen while its menu is open.
        Get<UIState>().MenuOpen.Subscribe(open => { foreach (var (menu, screen) in menuScreens) screen.SetActive(open == menu); });
    }

    (Menu, GameObject)[] menuScreens;

    /// <summary>
    /// Builds the leaderboard row template, male and female avatar templates, the avatar popup and
    /// the manager that uses them. The same two avatar templates serve both the popup and the rows.
    /// </summary>
    void BuildLeaderboards(GameObject hud)
    {
        GameObject row = Node("LeaderboardRow", Prefabs);
        Set(row.AddComponent<LeaderboardItem>(),
            ("LoadingOverlay", Node("LoadingOverlay", row)), ("Rank", Label("Rank", row)), ("PlayerName", Label("PlayerName", row)),
            ("FollowerAmount", Label("FollowerAmount", row)), ("TierParent", Node("TierParent", row).transform),
            ("AvatarParent", Node("AvatarParent", row).transform), ("ProfileImage", Node("ProfileImage", row).AddComponent<Image>()),
            ("ShowAvatarButton", Node("ShowAvatarButton", row).AddComponent<Button>()), ("BgColorImage", row.AddComponent<Image>()),
            ("RankBgImage", Node("RankBg", row).AddComponent<Image>()), ("FbImageNode", Node("FbImage", row)),
            ("CountryFlagParent", Node("CountryFlagParent", row).transform),
            ("Color1st", new Color(1, 0.84f, 0)), ("Bg1st", new Sprite { name = "Bg1st" }),
            ("Color2nd", new Color(0.75f, 0.75f, 0.75f)), ("Bg2nd", new Sprite { name = "Bg2nd" }),
            ("Color3rd", new Color(0.8f, 0.5f, 0.2f)), ("Bg3rd", new Sprite { name = "Bg3rd" }),
            ("ColorYou", new Color(0.3f, 0.7f, 1)), ("BgYou", new Sprite { name = "BgYou" }),
            ("ColorDefault", Color.white), ("BgDefault", new Sprite { name = "BgDefault" }));
        // Transform.Find searches direct children by name, so these reach nodes made inside the
        // Set call above. The template starts with FbImage hidden and its avatar button not
        // interactable.
        row.transform.Find("FbImage").gameObject.SetActive(false);
        row.transform.Find("ShowAvatarButton").GetComponent<Button>().interactable = false;
        // Each avatar template carries a LeaderboardAvatarController and stays inactive under
        // Prefabs.
        GameObject male = Node("MaleAvatar", Prefabs), female = Node("FemaleAvatar", Prefabs);
        male.AddComponent<LeaderboardAvatarController>();
        female.AddComponent<LeaderboardAvatarController>();

        GameObject popup = Node("LeaderboardAvatarPopup", hud);
        var popupManager = Set(popup.AddComponent<LeaderboardAvatarPopupManager>(),
            ("PlayerName", Label("PopupPlayerName", popup)), ("Tier", Label("PopupTier", popup)),
            ("AvatarParent", Node("PopupAvatar", popup).transform), ("MaleAvatarPrefab", male), ("FemaleAvatarPrefab", female));

        // The global and friends holders each carry their own loading node. These holders and the
        // pool are hidden only after the manager holds references into them.
        GameObject global = Node("GlobalLeaderboard", hud), friends = Node("FriendsLeaderboard", hud), pool = Node("LeaderboardPool", Root);
        Set(Node("Leaderboards", hud).AddComponent<FollowersLeaderboardManager>(),
            ("LeaderboardGlobalParent", global.transform), ("LeaderboardFriendsParent", friends.transform),
            ("FemaleItemAvatarPrefab", female), ("MaleItemAvatarPrefab", male), ("LeaderboardSeparator", Node("Separator", Prefabs)),
            ("LeaderboardItemPrefab", row), ("lbAvatarPopup", popupManager), ("LeaderboardPoolParent", pool.transform),
            ("LoadingGlobalLeaderboard", Node("LoadingGlobal", global)), ("LoadingFriendLeaderboard", Node("LoadingFriends", friends)));
        global.SetActive(false);
        friends.SetActive(false);
        pool.SetActive(false);
    }

    /// <summary>
    /// Builds three bundle popups under BundleOfferScreen. Each has the same child names except its
    /// buy button, Buy1 to Buy3, so the click command can tell those buttons apart.
    /// </summary>
    void BuildOffers(GameObject hud)
    {
        GameObject button = Node("OfferButton", hud);
        GameObject screen = Node("BundleOfferScreen", hud);
        var popups = new List<UIBundleOfferPopup>();
        for (int i = 1; i <= 3; i++)
        {
            GameObject node = Node("BundleOffer" + i, screen);
            var popup = node.AddComponent<UIBundleOfferPopup>();
            popup.OfferDescriptionText = Label("Description", node);
            popup.OfferTimerText = Label("Timer", node);
            popup.OfferPriceText = Label("Price", node);
            popup.OldPrice = Node("OldPrice", node);
            popup.OldPriceText = Label("OldPriceText", popup.OldPrice);
            popup.BuyButton = Node("Buy" + i, node).AddComponent<Button>();
            popup.MainRewardNode = Node("MainReward", node).transform;
            // Enumerable.Range(1, 3) yields 1, 2, 3, giving ExtraReward1 to ExtraReward3 under
            // each popup.
            popup.ExtraRewardNodes = Enumerable.Range(1, 3).Select(j => Node("ExtraReward" + j, node).transform).ToArray();
            popup.NightClubBonus = Node("NightClubBonus", node);
            popup.GymBonus = Node("GymBonus", node);
            popup.LocationBonus = Node("LocationBonus", node);
            popup.GeneralLikeBoostText = Label("GeneralLikeBoost", node);
            popup.BonusLikeBoostText = Label("BonusLikeBoost", node);
            popups.Add(popup);
        }
        // OfferManager gets the HUD button with its timer label, the three popups in build order,
        // and one RewardPrefab template each for gems, coins and likes.
        Set(Node("Offers", hud).AddComponent<OfferManager>(),
            ("OfferMainHUDButton", button), ("OfferTimerHUDText", Label("OfferTimer", button)), ("BundleOfferPopups", popups.ToArray()),
            ("GemRewardPrefab", RewardPrefab("GemReward")), ("CoinRewardPrefab", RewardPrefab("CoinReward")), ("LikeRewardPrefab", RewardPrefab("LikeReward")));
    }

    /// <summary>
    /// Makes the level, boss and comment templates, the stage's LevelManager, and the
    /// BossLevelManager with its buttons. It then fills the menu-to-screen table that the
    /// constructor's subscription reads.
    /// </summary>
    void BuildLevels(GameObject hud, ParticleSystem likeStream)
    {
        GameObject levelItem = Node("LevelItem", Prefabs);
        Set(levelItem.AddComponent<LevelItem>(), ("LevelText", Label("LevelText", levelItem)), ("CurrentMarker", Node("Current", levelItem)));
        GameObject bossItem = Node("BossItem", Prefabs);
        GameObject bossPortrait = Node("BossPortrait", bossItem);
        bossPortrait.AddComponent<Image>();
        Set(bossItem.AddComponent<BossLevelItem>(), ("LevelBoss", bossPortrait), ("Button", Node("EnterBoss", bossItem).AddComponent<Button>()),
            ("BossName", Label("BossName", bossItem)), ("LevelBossItemAnimator", bossItem.AddComponent<Animator>()));
        GameObject comment = Node("Comment", Prefabs);
        Set(comment.AddComponent<CommentItem>(), ("CommentText", Label("CommentText", comment)));

        GameObject intro = Node("BossIntro", hud);
        // The BossIntro node is shared: BossInitManager takes its tier nodes here, and
        // BossLevelManager takes its two intro name labels below.
        var bossInit = Set(intro.AddComponent<BossInitManager>(), ("BossTierNode", Node("BossTier", intro).transform), ("MyTierNode", Node("MyTier", intro).transform));
        GameObject bar = Node("LevelProgressBar", hud), tutorialBossImage = Node("TutorialBossImage", hud);
        tutorialBossImage.AddComponent<Image>();
        var stageCoins = Node("StageCoins", hud).AddComponent<ParticleSystem>();
        stageCoins.startLifetime = 1;
        // LevelManager receives the like-stream particles from the constructor. The progress bar
        // node carries both the Slider and the LikeBarController Animator, and the blocking-object
        // list starts empty.
        Set(Node("Stage", hud).AddComponent<LevelManager>(),
            ("LikeStreamParticles", likeStream), ("CommentPrefab", comment), ("CommentNode", Node("Comments", hud).transform),
            ("LevelProgressBar", bar.AddComponent<Slider>()), ("FastProgressBarFill", Node("FastFill", bar)), ("NormalProgressBarFill", Node("NormalFill", bar)),
            ("LevelNode", Node("LevelNode", hud)), ("BossNode", Node("BossNode", hud)), ("LevelItemPrefab", levelItem), ("BossItemPrefab", bossItem),
            ("TimeLineNode", Node("Timeline", hud).transform), ("TimelineTutorialBossImage", tutorialBossImage),
            ("StageProgressBlockingGameObjects", new GameObject[0]), ("StageFinishedCoinParticles", stageCoins),
            ("bossInitManager", bossInit), ("LikeBarController", bar.AddComponent<Animator>()));

        GameObject bosses = Node("BossLevels", hud);
        GameObject fight = Node("BossFight", bosses), complete = Node("BossComplete", bosses), fail = Node("BossFail", bosses);
        GameObject debug = Node("BossDifficulty", bosses);
        // SceneContentAnimator is added to Root itself, so Report lists it under the label "Root
        // trigger".
        var manager = Set(bosses.AddComponent<BossLevelManager>(),
            ("PlayerSlider", Node("PlayerBar", fight).AddComponent<Slider>()), ("OpponentSlider", Node("OpponentBar", fight).AddComponent<Slider>()),
            ("BossStream", Node("BossStream", fight).AddComponent<ParticleSystem>()),
            ("IntroPlayerNameText", Label("IntroPlayerName", intro)), ("IntroOpponentNameText", Label("IntroOpponentName", intro)),
            ("PlayerLikeAmountText", Label("PlayerLikes", fight)), ("OpponentLikeAmountText", Label("OpponentLikes", fight)),
            ("PlayerNameText", Label("PlayerName", fight)), ("OpponentNameText", Label("OpponentName", fight)),
            ("DBGBossDifficultyText", debug.AddComponent<Text>()), ("ViewerText", Label("Viewers", fight)),
            ("SceneContentAnimator", Root.AddComponent<Animator>()), ("BossCompleteAnimator", complete.AddComponent<Animator>()),
            ("BossFailedAnimator", fail.AddComponent<Animator>()), ("VignetteAnimator", Node("Vignette", hud).AddComponent<Animator>()),
            ("CompleteCommentText", Label("WinComment", complete)), ("FailCommentText", Label("LoseComment", fail)), ("FailAdviceText", Label("Advice", fail)));
        // The difficulty readout is wired but hidden, so Report ignores its text until something
        // shows the node.
        debug.SetActive(false);
        // The three close buttons call the manager directly. Their node names are what the click
        // command matches.
        Node("ExitBoss", fight).AddComponent<Button>().onClick.AddListener(manager.ExitBossLevel);
        Node("CloseBossComplete", complete).AddComponent<Button>().onClick.AddListener(manager.SkipBossCompleteSequence);
        Node("CloseBossFail", fail).AddComponent<Button>().onClick.AddListener(manager.CloseBossFailDialog);
        // Each pair links a menu to the one screen shown while it is open, so opening BossActive
        // shows BossFight and hides the other four. Find looks only at direct children of hud.
        menuScreens = new[] { (Menu.BossInit, intro), (Menu.BossActive, fight), (Menu.BossComplete, complete), (Menu.BossLevelFail, fail),
            (Menu.BundleOffer, hud.transform.Find("BundleOfferScreen").gameObject) };
    }

    /// <summary>The backdrop's BG_place nodes, each with a skeleton whose clips end in _In, _Idle, _Out, _BossFight.</summary>
    void BuildBackdrop()
    {
        // The controller's two animators sit on Backdrop and on its Agents child.
        GameObject backdrop = Node("Backdrop", Root);
        Set(backdrop.AddComponent<BackdropController>(),
            ("sceneContentAnimator", backdrop.AddComponent<Animator>()), ("sceneAgentsAnimator", Node("Agents", backdrop).AddComponent<Animator>()));
        // For each place, a BG_ holder stays active while its _Stage child starts hidden. That
        // child holds a skeleton with four clips named from the place: Gym_1 gives Gym_1_In,
        // Gym_1_Idle, Gym_1_Out and Gym_1_BossFight.
        foreach (string place in new[] { "TutorialCreateCharacter", "TutorialNightclubEntrance", "TutorialLobby", "Wardrobe", "Nightclub_1", "Gym_1", "Nightclub_2", "Gym_2" })
        {
            GameObject skeleton = Node(place + "_Stage", Node("BG_" + place, backdrop));
            skeleton.AddComponent<SkeletonAnimation>().skeletonDataAsset = new SkeletonDataAsset
            {
                skeletonData = new SkeletonData(new Spine.Animation(place + "_In", 1), new Spine.Animation(place + "_Idle", 2),
                    new Spine.Animation(place + "_Out", 0.5f), new Spine.Animation(place + "_BossFight", 2))
            };
            skeleton.SetActive(false);
        }
    }

    /// <summary>
    /// Makes a reward template under Prefabs whose OfferResourceItem shows its amount in the child
    /// Amount label.
    /// </summary>
    GameObject RewardPrefab(string name)
    {
        GameObject prefab = Node(name, Prefabs);
        Set(prefab.AddComponent<OfferResourceItem>(), ("DescText", Label("Amount", prefab)));
        return prefab;
    }

    static Text Label(string name, GameObject parent) => Node(name, parent).AddComponent<Text>();

    /// <summary>
    /// Resolves from the context's container, which holds bindings only once the constructor has
    /// run Context.Run.
    /// </summary>
    public T Get<T>() => Context.Container.Resolve<T>();

    /// <summary>The active scene object of that name.</summary>
    public GameObject Find(string name) =>
        Root.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).FirstOrDefault(g => g.name == name);

    /// <summary>
    /// Prefabs is not under Root, so each holder needs its own Destroy.
    /// </summary>
    public void Dispose()
    {
        UnityEngine.Object.Destroy(Root);
        UnityEngine.Object.Destroy(Prefabs);
    }

    /// <summary>
    /// The parent is set without keeping world position, and then the world position is set
    /// outright. A node therefore sits at the given point whatever its parent: LikesCounter lands
    /// at (0,8,0) even under Hud.
    /// </summary>
    static GameObject Node(string name, GameObject parent, Vector3 position = default)
    {
        var node = new GameObject(name);
        node.transform.SetParent(parent.transform, false);
        node.transform.position = position;
        return node;
    }

    /// <summary>
    /// Fills a ParentMenuOpener with the menus it watches and its activeWhenOpen flag.
    /// </summary>
    static void Opener(GameObject node, bool activeWhenOpen, params Menu[] menus)
    {
        var opener = node.AddComponent<ParentMenuOpener>();
        opener.menus = menus;
        opener.activeWhenOpen = activeWhenOpen;
    }

    /// <summary>Fills serialized fields, as the scene file does.</summary>
    static T Set<T>(T component, params (string field, object value)[] fields)
    {
        // Each name must be an instance field of the static type T, either declared on it or
        // inherited and not private. A name not found gives null here, and the call then throws
        // NullReferenceException. A value of the wrong type throws ArgumentException.
        foreach (var (field, value) in fields)
            typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(component, value);
        return component;
    }
}
