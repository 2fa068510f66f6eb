/*
 * Tests bundle offers. They cover creating offers at level 30 or at a new location after a
 * prestige, the countdown of the shared offer timer, buying through AppStore.AnswerPaid, drawing a
 * random offer by location and owned clothes, and restoring saved offer ids. OfferRestoreTests
 * restores from a PlayerData through a hand-built Zenject container instead of a full scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class OfferTests : SceneTest
{
    OfferService offers => scene.Get<OfferService>();
    string Text(string node) => scene.Find(node).GetComponent<Text>().text;

    /// <summary>
    /// Same set-up order as LevelTests.Start, but it leaves the tutorial step untouched.
    /// </summary>
    void ReachLevel30()
    {
        EngineLoop.Tick(1 / 60f);
        player.Location.Value = "Nightclub_1";
        player.Level.LevelNumber.Value = 30;
        Wait(0.1f);
    }

    [Fact]
    public void Level30CreatesTheClassyBundleAndTwoMoreAndOpensThePopup()
    {
        ReachLevel30();
        List<OfferData> current = offers.CurrentOfferData.Value;
        Assert.Equal(3, current.Count);
        Assert.Equal("classyBundle", current[0].id);
        Assert.Equal(3, current.Select(o => o.id).Distinct().Count());
        // The shared timer starts at the longest duration among the three offers, compared to 0
        // decimal places.
        Assert.Equal(current.Max(o => o.OfferDuration), player.OfferTimer.Value, 0);
        Assert.True(scene.Find("OfferButton").activeSelf);
        Assert.Equal(Menu.BundleOffer, scene.Get<UIState>().MenuOpen.Value);
        // The popup shows the first offer, classyBundle, with its old price, like bonus, gem
        // reward and avatar preview.
        Assert.Equal("Dress to impress the nightclub crowd.", Text("Description"));
        Assert.Equal("$4.99", Text("Price"));
        Assert.Equal("$9.99", Text("OldPriceText"));
        Assert.Equal("+10%", Text("BonusLikeBoost"));
        Assert.Equal("50", scene.Find("ExtraReward1").transform.GetChild(0).GetComponentInChildren<Text>().text);
        Assert.Equal("Avatar_Bundle", scene.Find("MainReward").transform.GetChild(0).name);
        // Closing the popup destroys the main reward preview.
        scene.Get<UIState>().OpenMenu(Menu.None);
        Assert.Equal(0, scene.Find("MainReward").transform.childCount);
    }

    [Fact]
    public void TheTimerCountsDownAndAtZeroEndsTheOffers()
    {
        ReachLevel30();
        float start = player.OfferTimer.Value;
        // Three seconds at 10 fps is 30 ticks of 0.1 s.
        Wait(3, 10);
        Assert.Equal(start - 3, player.OfferTimer.Value, 0);
        // A timer of 1.5 s running for 2.1 s stops at 0 rather than going negative. It then clears
        // the saved ids, hides the button and closes the popup.
        player.OfferTimer.Value = 1.5f;
        Wait(2.1f, 10);
        Assert.Equal(0, player.OfferTimer.Value);
        Assert.Empty(player.CurrentOfferIDs);
        Assert.False(scene.Find("OfferButton").activeSelf);
        Assert.Equal(Menu.None, scene.Get<UIState>().MenuOpen.Value);
        // funnyBundle has an empty OldPriceBundleID, so no old price is shown for it.
        offers.createOfferDatasForMultiple("funnyBundle", "Nightclub_1");
        Assert.False(scene.Find("OldPrice").activeSelf);
    }

    [Fact]
    public void TimeAwayComesOffTheTimerOnResume()
    {
        ReachLevel30();
        // Backdating LastSaved by 600 s and then resuming takes about 600 s off the 7200 s timer.
        player.LastSaved = scene.Get<TimeService>().NowTicks() - TimeSpan.FromSeconds(600).Ticks;
        EngineLoop.Pause(true);
        EngineLoop.Pause(false);
        Assert.InRange(player.OfferTimer.Value, 7200 - 601, 7200 - 599);
    }

    [Fact]
    public void BuyingGrantsNothingUnpaidAndEndsTheOfferWhenPaid()
    {
        ReachLevel30();
        player.Coins.Value = 500;
        string shownCoins = scene.Find("ExtraReward2").transform.GetChild(0).GetComponentInChildren<Text>().text;
        var notes = new List<NotificationBanner>();
        scene.Get<UIState>().Notifications.Subscribe(notes.Add);
        // While the store has not answered as paid, Buy1 grants nothing, posts no notification and
        // leaves the timer running.
        scene.Find("Buy1").GetComponent<Button>().onClick.Invoke();
        Assert.Empty(notes);
        Assert.True(player.OfferTimer.Value > 0);
        Assert.Empty(player.OwnedItems);
        try
        {
            // The finally block resets the answer so that later purchases are unpaid again.
            AppStore.AnswerPaid(true);
            scene.Find("Buy1").GetComponent<Button>().onClick.Invoke();
        }
        finally { AppStore.AnswerPaid(false); }
        Assert.Equal("Purchase complete: Classy Bundle", notes.Single().Text);
        Assert.Contains("suit_classy_m", player.OwnedItems);
        // ExtraReward2 showed "2K" before the purchase, and coins go from 500 to 2500.
        Assert.Equal(("2K", 500 + 2000), (shownCoins, player.Coins.Value.ToDouble()));
        Assert.Equal(50, player.Gems.Value);
        Assert.Equal(Menu.None, scene.Get<UIState>().MenuOpen.Value);
        // A paid purchase ends the offer and records the current prestige count, 0, as
        // LastOfferBoughtPrestiges.
        Assert.Equal(0, player.OfferTimer.Value);
        Assert.Equal(0, player.LastOfferBoughtPrestiges.Value);
        Assert.Equal(0, scene.Find("ExtraReward1").transform.childCount);
    }

    [Fact]
    public void ARandomOfferIsAnUnownedOneOfTheLocation()
    {
        Assert.Equal("", offers.Items["funnyBundle"].OldPriceBundleID);
        Assert.Equal("costume_funny_f", offers.Items["funnyBundle"].getClothID(Avatar.Gender.FEMALE));
        // A location with no offers returns the shared EMPTY instance, which is compared by
        // reference.
        Assert.Same(OfferData.EMPTY, offers.getRandomOfferData("Moon"));
        // Of 40 draws for Gym_1, at least one must be gymBundle, otherwise First throws.
        Assert.Equal("gymBundle", Enumerable.Range(0, 40).Select(_ => offers.getRandomOfferData("Gym_1").id).First(id => id == "gymBundle"));
        // Owning these five male items leaves nothing to offer at Nightclub_1. Switching the
        // avatar to female brings offers back, since getClothID picks the cloth by gender.
        foreach (string cloth in new[] { "suit_classy_m", "costume_funny_m", "shorts_beach_m", "tee_starter_m", "coat_gothic_m" })
            player.OwnedItems.Add(cloth);
        Assert.Same(OfferData.EMPTY, offers.getRandomOfferData("Nightclub_1"));
        player.Avatar.gender = Avatar.Gender.FEMALE;
        Assert.NotSame(OfferData.EMPTY, offers.getRandomOfferData("Nightclub_1"));
    }
}

public class OfferTriggerTests : SceneTest
{
    [Fact]
    public void ANewLocationAfterThePrestigeCreatesItsOffersUnlessOneWasBought()
    {
        EngineLoop.Tick(1 / 60f);
        player.PrestigesDone.Value = 1;
        // While LastOfferBoughtPrestiges equals PrestigesDone, a new location creates no offer.
        // Once it is reset to 0, the next location creates three offers.
        player.LastOfferBoughtPrestiges.Value = 1;
        player.Location.Value = "Gym_1";
        Assert.Equal(0, player.OfferTimer.Value);
        player.LastOfferBoughtPrestiges.Value = 0;
        player.Location.Value = "Gym_2";
        Assert.Equal(3, scene.Get<OfferService>().CurrentOfferData.Value.Count);
        Assert.True(player.OfferTimer.Value > 0);
    }

    [Fact]
    public void ClosingWelcomeBackOpensTheOfferHalfTheTime()
    {
        EngineLoop.Tick(1 / 60f);
        player.Location.Value = "Nightclub_1";
        scene.Get<OfferService>().createOfferDatasForMultiple(location: "Nightclub_1");
        var ui = scene.Get<UIState>();
        var game = scene.Get<GameService>();
        int opened = 0;
        // Over 30 welcome-back closes, the popup stays shut for the first 0.3 s and may open by
        // 0.6 s. A count from 3 to 27 allows for the random choice.
        for (int i = 0; i < 30; i++)
        {
            game.WelcomeBackActive.Value = true;
            game.WelcomeBackActive.Value = false;
            Wait(0.3f);
            Assert.Equal(Menu.None, ui.MenuOpen.Value);
            Wait(0.3f);
            if (ui.MenuOpen.Value == Menu.BundleOffer) opened++;
            ui.OpenMenu(Menu.None);
        }
        Assert.InRange(opened, 3, 27);
        // Creating offers directly, rather than closing welcome back, does not open the popup.
        for (int i = 0; i < 20; i++)
        {
            scene.Get<OfferService>().createOfferDatasForMultiple(location: "Nightclub_1");
            Assert.Equal(Menu.None, ui.MenuOpen.Value);
        }
    }
}

/// <summary>
/// This class uses no SceneTest. Each Start call builds a fresh container holding only these
/// bindings and calls Initialize by hand.
/// </summary>
public class OfferRestoreTests
{
    [Fact]
    public void SavedOfferIdsAndTimeAwayComeBackAtStartAndAnOwnedOneEndsTheSet()
    {
        var root = new GameObject("Root");
        OfferService Start(PlayerData saved)
        {
            var container = new Zenject.DiContainer();
            container.Bind<GameObject>().WithId("Root").FromInstance(root);
            container.Bind<PlayerData>().FromInstance(saved);
            container.Bind<ApplicationStateService>();
            container.Bind<TimeService>();
            container.Bind<OfferService>();
            var service = container.Resolve<OfferService>();
            service.Initialize();
            return service;
        }
        var player = new PlayerData(0);
        player.OfferTimer.Value = 100;
        player.LastSaved = DateTime.UtcNow.Ticks - TimeSpan.FromSeconds(10).Ticks;
        // The empty id is dropped and the rest keep their order, both in the restored offers and
        // in the saved id list.
        foreach (string id in new[] { "funnyBundle", "", "beachBundle" }) player.CurrentOfferIDs.Add(id);
        Assert.Equal(new[] { "funnyBundle", "beachBundle" }, Start(player).CurrentOfferData.Value.Select(o => o.id));
        Assert.Equal(new[] { "funnyBundle", "beachBundle" }, player.CurrentOfferIDs);
        // Ten seconds away takes the timer from 100 to about 90.
        Assert.InRange(player.OfferTimer.Value, 89, 90.5f);

        // Once an owned item is added, a restart clears the timer and every saved id.
        player.OwnedItems.Add("shorts_beach_m");
        Start(player);
        Assert.Equal(0, player.OfferTimer.Value);
        Assert.Empty(player.CurrentOfferIDs);
        UnityEngine.Object.Destroy(root);
    }
}
