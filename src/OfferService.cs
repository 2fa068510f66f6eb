/*
 * Builds and runs timed store offers. Offer rows are loaded from the "offers" resource at
 * injection. Initialize then fills the per-location bundle lists, restores saved offers, starts
 * the countdown and the time-away correction, and sets up the triggers that create new offer sets.
 * Player state holds the active offer IDs and OfferTimer; OfferOn is true while the timer is above
 * zero, and when it falls to zero the current offers are cleared. CurrentOfferData holds the
 * resolved offers for display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Big;
using Core.Helpers;
using UniRx;
using UnityEngine;
using Zenject;

public class OfferService : IInitializable
{
    [Inject(Id="Root")] private GameObject root;
    [Inject] private PlayerData player;
    [Inject] private ApplicationStateService applicationStateService;
    [Inject] private TimeService timeService;

    /// <summary>
    /// Offer rows keyed by id. It stays empty until Init runs, and TryToAddOffer checks for that.
    /// </summary>
    public Dictionary<string, OfferData> Items;
    public ReactiveProperty<bool> OfferOn;
    /// <summary>
    /// Maps a location name to its candidate offer IDs; setupOfferBundles fills it.
    /// </summary>
    private Dictionary<string, string[]> offerBundlesByLocation;

    public string INITIAL_CLASSY_OFFER_BUNDLE = "classyBundle";

    /// <summary>
    /// The same list instance is kept throughout, and entries are added and cleared in place.
    /// </summary>
    public ReactiveProperty<List<OfferData>> CurrentOfferData = new ReactiveProperty<List<OfferData>>(new List<OfferData>());

    private static Dictionary<string, OfferData> parseOfferData()
    {
        // The first row, a header, is skipped. Columns 1 and 2 are not read. If column 4 (the old
        // price bundle) is missing, it becomes an empty string; the other columns pass
        // line.toError as their fallback.
        var lines = TSVParser.parser
            .parseResource("offers").Skip(1);
        var odList = lines.Select(line => new OfferData(
                (line.asString(0, line.toError<string>())),
                (line.asString(3, line.toError<string>())),
                (line.asString(4, ((_) => string.Empty))),
                (line.asString(5, line.toError<string>())),
                (line.asString(6, line.toError<string>())),
                (line.asFloat(7, line.toError<float>())),
                (line.asString(8, line.toError<string>())),
                (line.asString(9, line.toError<string>()))
                        )
        ).ToList();

        // ToDictionary throws on a repeated id, so each offer id in the sheet must be unique.
        var data = odList.ToDictionary(t => t.id, t => t);

        return data;
    }

    /// <summary>
    /// Runs when Zenject injects the fields, so Items and OfferOn exist before Initialize binds
    /// anything to them.
    /// </summary>
    [Inject]
    private void Init()
    {
        Items = parseOfferData();

        OfferOn = player.OfferTimer
            .Select(t => t > 0f)
            .DistinctUntilChanged()
            .ToReactiveProperty();
    }

    public void Initialize()
    {
        // Bundles are filled first because the Location subscription in bindBundleTriggers fires
        // at once with the current location and may read them.
        setupOfferBundles();

        bindCurrentOffer();
        bindOfferTimer();
        bindAdjustForTimeAway();

        bindBundleTriggers();
    }

    private void setupOfferBundles()
    {
        offerBundlesByLocation = new Dictionary<string, string[]>
        {
            {"Nightclub_1", new[] {INITIAL_CLASSY_OFFER_BUNDLE, "funnyBundle", "beachBundle", "starterPack", "gothicBundle"}},
            {"Gym_1", new[] {INITIAL_CLASSY_OFFER_BUNDLE, "gymBundle", "funnyBundle", "beachBundle", "starterPack", "gothicBundle"}},
            {"Nightclub_2", new[] {INITIAL_CLASSY_OFFER_BUNDLE, "funnyBundle", "beachBundle", "starterPack", "gothicBundle"}},
            {"Gym_2", new[] {INITIAL_CLASSY_OFFER_BUNDLE, "gymBundle", "funnyBundle", "beachBundle", "starterPack", "gothicBundle"}}
        };
    }

    private void bindCurrentOffer()
    {
        // OfferOn replays its current value on subscribe. If the timer is already zero at startup,
        // the saved offer IDs are cleared here before the loop below could restore them.
        OfferOn.Where(offerOn => !offerOn)
                           .Subscribe(_ => clearOffers())
                           .AddTo(root);

        // Remove empty offers
        for (int i = player.CurrentOfferIDs.Count - 1; i >= 0; i--)
        {
            // Walking backward means RemoveAt does not shift entries the loop has yet to check.
            if (string.IsNullOrEmpty(player.CurrentOfferIDs[i]))
            {
                player.CurrentOfferIDs.RemoveAt(i);
            }
        }

        // This copy guards the loop, because TryToAddOffer can zero the timer and clear
        // CurrentOfferIDs while it runs; the loop then stops, as the offer set has ended.
        var offerIDs = player.CurrentOfferIDs.ToList();

        if (offerIDs.Count > 0)
        {
            for (int i = 0; i < offerIDs.Count && OfferOn.Value; i++)
            {
                if(!string.IsNullOrEmpty(offerIDs[i]))
                    TryToAddOffer(offerIDs[i]);
            }
        }

        // Later additions, such as those made by createOffers, resolve through the same path as
        // restored ones.
        player.CurrentOfferIDs.ObserveAdd()
              .Where(offerID => !string.IsNullOrEmpty(offerID.Value))
              .Subscribe(offerID => TryToAddOffer(offerID.Value))
              .AddTo(root);
    }

    /// <summary>
    /// Adds a known offer whose clothing the player does not own to CurrentOfferData. An unknown id
    /// or an owned item sets the timer to zero, which through OfferOn ends the whole offer set, not
    /// just this offer.
    /// </summary>
    private void TryToAddOffer(string offerID)
    {
        if (Items.Count == 0 || string.IsNullOrEmpty(offerID)) // Guards against calls during game load
        {
            return;
        }

        OfferData offer;
        if (Items.TryGetValue(offerID, out offer))
        {
            var clothID = offer.getClothID(player.Avatar.gender);
            if (!player.OwnedItems.Contains(clothID))
            {
                var ods = CurrentOfferData.Value;
                ods.Add(offer);
                // The list reference is unchanged, so a plain Value assignment would not notify
                // subscribers.
                CurrentOfferData.SetValueAndForceNotify(ods);
            }
            else
            {
                player.OfferTimer.Value = 0;
            }
        }
        else
        {
            player.OfferTimer.Value = 0;
        }
    }

    private void bindOfferTimer()
    {
        // Ticks once a second while an offer is on, lowering the timer by one and stopping at
        // zero: 2.5 becomes 1.5, then 0.5, then 0.
        Observable.Interval(TimeSpan.FromSeconds(1))
            .Where(_ => OfferOn.Value)
            .Select(_ => Mathf.Max(0, player.OfferTimer.Value - 1))
            .Subscribe(t => player.OfferTimer.Value = t)
            .AddTo(root);
    }

    private void bindAdjustForTimeAway()
    {
        // Corrects the timer once at startup and again on each resume, in both cases only when
        // LastSaved is positive.
        if (player.LastSaved > 0)
        {
            adjustForTimeAway();
        }

        applicationStateService.StateTransition
                               .Where(t => t.IsResuming())
                               .Where(_ => player.LastSaved > 0)
                               .Subscribe(_ => adjustForTimeAway())
                               .AddTo(root);
    }

    private void bindBundleTriggers()
    {
        // Fires at most once per service lifetime. The first time level 30 arrives while no offer
        // runs and the player has bought no offer at the current prestige count, it opens a set
        // led by the classy bundle at the current location.
        player.Level.LevelNumber
            .Where(l => l == 30 && !OfferOn.Value && player.LastOfferBoughtPrestiges.Value != player.PrestigesDone.Value)
            .Take(1)
            .Subscribe(_ => createOfferDatasForMultiple(INITIAL_CLASSY_OFFER_BUNDLE, player.Location.Value))
            .AddTo(root);

        // Also fires at once with the current location. It needs at least one prestige and no
        // running offer.
        player.Location
            .Where(_ => player.PrestigesDone.Value > 0 && !OfferOn.Value)
            .Subscribe(l => maybeCreateLocationOffer(l, player.PrestigesDone.Value))
            .AddTo(root);
    }

    private void maybeCreateLocationOffer(string location, int prestigesDone)
    {
        if (player.LastOfferBoughtPrestiges.Value != player.PrestigesDone.Value)
        {
            // The first prestige always gets an offer; later ones only when the random draw is
            // below 0.5.
            if (prestigesDone == 1 || GameService.RandomDouble(0, 1) < 0.5)
            {
                createOfferDatasForMultiple(location: location);
            }
        }
    }

    /// <summary>
    /// Picks up to three offers for a location and starts them. Candidates are the location's
    /// bundle IDs that resolve to an offer whose clothing is not owned. A given firstOffer takes
    /// the first slot, and the rest are drawn at random without repeats. For example, Gym_1 lists
    /// six IDs; if the gym clothing is owned, five remain, and with the classy bundle first, two
    /// more come from the other four. An unknown location gives an empty list, which still clears
    /// the current offers.
    /// </summary>
    public void createOfferDatasForMultiple(string firstOffer = "", string location = "")
    {
        List<OfferData> offerDatas = new List<OfferData>();

        var bundles = offerBundlesByLocation;
        if (bundles.ContainsKey(location))
        {
            var ids = bundles[location].Select(getOfferData).Where(d => d != OfferData.EMPTY).ToList();

            var numOffers = 3;

            if (firstOffer != string.Empty)
            {
                offerDatas.Add(getOfferData(firstOffer));
                // Removal matches by reference. Both values come from Items, so the same instance
                // is dropped and cannot be drawn a second time.
                ids.Remove(offerDatas[0]);
                numOffers--;
            }

            for (int i = 0; i < numOffers; i++)
            {
                if (ids.Count > 0)
                {
                    var idsIndex = GameService.RandomNumber(0, ids.Count);
                    offerDatas.Add(ids[idsIndex]);
                    ids.RemoveAt(idsIndex);
                }
            }
        }

        createOffers(offerDatas);
    }

    /// <summary>
    /// Returns one random eligible offer for the location, or OfferData.EMPTY when the location is
    /// unknown or nothing is eligible.
    /// </summary>
    public OfferData getRandomOfferData(string location)
    {
        var bundles = offerBundlesByLocation;
        if (!bundles.ContainsKey(location))
        {
            return OfferData.EMPTY;
        }

        var ids = bundles[location].Select(getOfferData).Where(d => d != OfferData.EMPTY).ToArray();

        if (ids.Length == 0)
        {
            return OfferData.EMPTY;
        }

        var idsIndex = GameService.RandomNumber(0, ids.Length);
        var data = ids[idsIndex];

        return data;
    }

    private OfferData getOfferData(string candidateID)
    {
        // A failed TryGetValue writes null into data, so every miss is reset to EMPTY below.
        OfferData data = OfferData.EMPTY;

        if (Items.TryGetValue(candidateID, out data))
        {
            var clothID = data.getClothID(player.Avatar.gender);
            if (!player.OwnedItems.Contains(clothID))
            {
                data = Items[candidateID];
            }
            else
            {
                data = OfferData.EMPTY;
            }
        }
        else
        {
            data = OfferData.EMPTY;
        }

        return data;
    }

    /// <summary>
    /// Replaces the current offers. The timer is only ever raised, so it ends at the longest
    /// duration: 3600 and 7200 give 7200. Each added id passes through the ObserveAdd subscription
    /// into TryToAddOffer.
    /// </summary>
    private void createOffers(List<OfferData> ods)
    {
        clearOffers();

        for (int i = 0; i < ods.Count; i++)
        {
            if (player.OfferTimer.Value < ods[i].OfferDuration)
            {
                player.OfferTimer.Value = ods[i].OfferDuration;
            }
            player.CurrentOfferIDs.Add(ods[i].id);
        }
    }

    public void clearOffers()
    {
        // Both lists are emptied in place; CurrentOfferData keeps its list instance.
        player.CurrentOfferIDs.Clear();

        CurrentOfferData.Value.Clear();
    }

    private void adjustForTimeAway()
    {
        // With 600 seconds left and an hour away (3600 seconds), the timer becomes max(0, 600 -
        // 3600) = 0, which ends the offer.
        var secondsSinceOnline = (float)TimeSpan.FromTicks(timeService.NowTicks() - player.LastSaved).TotalSeconds;
        player.OfferTimer.Value = Mathf.Max(0, player.OfferTimer.Value - secondsSinceOnline);
    }
}

/// <summary>
/// One row of the offer sheet. EMPTY is a shared instance with every field unset; it is used as a
/// not-found marker and compared by reference.
/// </summary>
public class OfferData
{
    public string id;
    public string BundleID;
    public string OldPriceBundleID;
    public float OfferDuration;
    public string LocTitle;
    public string LocText;
    private string maleClothID;
    private string femaleClothID;
    public OfferData()
    {
    }

    /// <summary>
    /// Parameter order differs from field order: moid and foid, the male and female clothing IDs,
    /// come before the duration d.
    /// </summary>
    public OfferData(string id, string bid, string obid, string moid, string foid, float d, string title, string text)
    {
        this.id = id;
        BundleID = bid;
        OldPriceBundleID = obid;
        OfferDuration = d;
        LocTitle = title;
        LocText = text;
        maleClothID = moid;
        femaleClothID = foid;
    }

    public string getClothID(Avatar.Gender gender)
    {
        // Any gender other than MALE gets the female clothing ID.
        return gender == Avatar.Gender.MALE ? maleClothID : femaleClothID;
    }

    public static OfferData EMPTY = new OfferData();
}
