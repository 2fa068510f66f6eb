using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

/// <summary>
/// The scene as Unity would hold it: the game's MonoBehaviours on their objects, with their serialized
/// references, and the SceneContext that runs GameInstaller. Prefabs lie under an inactive holder.
/// </summary>
public class GameScene : IDisposable
{
    public readonly GameObject Root = new GameObject("Root");
    public readonly GameObject Prefabs = new GameObject("Prefabs");
    public readonly SceneContext Context;

    public GameScene(GameSettings settings = null)
    {
        Prefabs.SetActive(false);

        GameObject camera = Node("Main Camera", Root);
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<Camera_SetOrthoSize>().zoomOutCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));

        GameObject hud = Node("Hud", Root);
        Opener(Node("WardrobeControls", hud), true, Menu.Wardrobe);
        Opener(Node("StreamControls", hud), false, Menu.Wardrobe);

        Node("PerformanceManager", Root).AddComponent<PerformanceManager>().optionalObjects =
            new List<GameObject> { Node("CrowdLights", Root), Node("ConfettiFx", Root) };

        var flights = Set(Node("CollectFlights", hud).AddComponent<SlerpManager>(),
            ("iconPrefab", Node("LikeIcon", Prefabs)), ("hudTarget", Node("LikesCounter", hud, new Vector3(0, 8, 0)).transform));
        var collectSound = Node("CollectSound", Root).AddComponent<ToolkitClip>();
        collectSound.clipName = "Collect";
        GameObject likeStream = Node("LikeStream", Root);
        var particles = likeStream.AddComponent<ParticleSystem>();
        particles.startSpeed = new ParticleSystem.MinMaxCurve { constantMin = 0.5f, constantMax = 1.5f };
        particles.rateOverTime = 1;
        particles.trigger.SetCollider(0, Node("TapCollector", Root, new Vector3(0, 3, 0)).AddComponent<SphereCollider>());
        Set(likeStream.AddComponent<ParticleCollector>(), ("ps", particles), ("slerp", flights), ("audioClip", collectSound));

        BuildLeaderboards(hud);
        BuildOffers(hud);

        GameObject context = Node("SceneContext", Root);
        var installer = Set(context.AddComponent<GameInstaller>(), ("root", Root));
        installer.settings = settings ?? new GameSettings();
        Context = context.AddComponent<SceneContext>();
        Context.Installers.Add(installer);
        Context.Run();
    }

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
        row.transform.Find("FbImage").gameObject.SetActive(false);
        row.transform.Find("ShowAvatarButton").GetComponent<Button>().interactable = false;
        GameObject male = Node("MaleAvatar", Prefabs), female = Node("FemaleAvatar", Prefabs);
        male.AddComponent<LeaderboardAvatarController>();
        female.AddComponent<LeaderboardAvatarController>();

        GameObject popup = Node("LeaderboardAvatarPopup", hud);
        var popupManager = Set(popup.AddComponent<LeaderboardAvatarPopupManager>(),
            ("PlayerName", Label("PopupPlayerName", popup)), ("Tier", Label("PopupTier", popup)),
            ("AvatarParent", Node("PopupAvatar", popup).transform), ("MaleAvatarPrefab", male), ("FemaleAvatarPrefab", female));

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

    void BuildOffers(GameObject hud)
    {
        GameObject button = Node("OfferButton", hud);
        var popups = new List<UIBundleOfferPopup>();
        for (int i = 1; i <= 3; i++)
        {
            GameObject node = Node("BundleOffer" + i, hud);
            var popup = node.AddComponent<UIBundleOfferPopup>();
            popup.OfferDescriptionText = Label("Description", node);
            popup.OfferTimerText = Label("Timer", node);
            popup.OfferPriceText = Label("Price", node);
            popup.OldPrice = Node("OldPrice", node);
            popup.OldPriceText = Label("OldPriceText", popup.OldPrice);
            popup.BuyButton = Node("Buy" + i, node).AddComponent<Button>();
            popup.MainRewardNode = Node("MainReward", node).transform;
            popup.ExtraRewardNodes = Enumerable.Range(1, 3).Select(j => Node("ExtraReward" + j, node).transform).ToArray();
            popup.NightClubBonus = Node("NightClubBonus", node);
            popup.GymBonus = Node("GymBonus", node);
            popup.LocationBonus = Node("LocationBonus", node);
            popup.GeneralLikeBoostText = Label("GeneralLikeBoost", node);
            popup.BonusLikeBoostText = Label("BonusLikeBoost", node);
            popups.Add(popup);
        }
        Set(Node("Offers", hud).AddComponent<OfferManager>(),
            ("OfferMainHUDButton", button), ("OfferTimerHUDText", Label("OfferTimer", button)), ("BundleOfferPopups", popups.ToArray()),
            ("GemRewardPrefab", RewardPrefab("GemReward")), ("CoinRewardPrefab", RewardPrefab("CoinReward")), ("LikeRewardPrefab", RewardPrefab("LikeReward")));
    }

    GameObject RewardPrefab(string name)
    {
        GameObject prefab = Node(name, Prefabs);
        Set(prefab.AddComponent<OfferResourceItem>(), ("DescText", Label("Amount", prefab)));
        return prefab;
    }

    static Text Label(string name, GameObject parent) => Node(name, parent).AddComponent<Text>();

    public T Get<T>() => Context.Container.Resolve<T>();

    /// <summary>The active scene object of that name.</summary>
    public GameObject Find(string name) =>
        Root.GetComponentsInChildren<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name == name);

    public void Dispose()
    {
        UnityEngine.Object.Destroy(Root);
        UnityEngine.Object.Destroy(Prefabs);
    }

    static GameObject Node(string name, GameObject parent, Vector3 position = default)
    {
        var node = new GameObject(name);
        node.transform.SetParent(parent.transform, false);
        node.transform.position = position;
        return node;
    }

    static void Opener(GameObject node, bool activeWhenOpen, params Menu[] menus)
    {
        var opener = node.AddComponent<ParentMenuOpener>();
        opener.menus = menus;
        opener.activeWhenOpen = activeWhenOpen;
    }

    /// <summary>Fills serialized fields, as the scene file does.</summary>
    static T Set<T>(T component, params (string field, object value)[] fields)
    {
        foreach (var (field, value) in fields)
            typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(component, value);
        return component;
    }
}
