/*
 * Fetches the global and friends follower leaderboards from the backend, publishes them as
 * LeaderboardEntry lists, and maps the player's follower count to a fame tier. Both populate calls
 * go through Populate. It raises a cooldown flag that a timer later clears and submits the
 * player's current name and followers. On the next frame it runs the fetch and pushes the rows
 * into the matching subject. CurrentLeaderboardTier follows player.Followers through
 * GetLeaderboardTier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// The global and friends follower leaderboards from the backend, each cached for
/// LeaderboardRefreshIntervalSeconds, and the fame tiers.
/// </summary>
public class FollowersLeaderboardService {
    [Inject] private PlayerData player;
    [Inject] private GameSettings settings;
    [Inject] private GameInstantiator instantiator;

    /// <summary>
    /// How many places above and below the player the global list shows when the player is not in the top.
    /// </summary>
    private const int ENTRIES_AROUND_PLAYER = 2;

    /// <summary>
    /// Ordered by rising MinFollowers, which GetLeaderboardTier depends on.
    /// </summary>
    private static readonly LeaderboardTier[] tiers = {
        new LeaderboardTier(TierID.Newcomer, 0),
        new LeaderboardTier(TierID.Streamer, 100),
        new LeaderboardTier(TierID.Influencer, 1000),
        new LeaderboardTier(TierID.Celebrity, 10000),
        new LeaderboardTier(TierID.Superstar, 100000),
        new LeaderboardTier(TierID.Legend, 1000000)
    };

    public Subject<List<LeaderboardEntry>> GlobalLeaderboardPlayers = new Subject<List<LeaderboardEntry>>();
    public Subject<List<LeaderboardEntry>> FriendLeaderboard = new Subject<List<LeaderboardEntry>>();
    public BoolReactiveProperty GlobalLeaderboardOnCooldown = new BoolReactiveProperty(false);
    public BoolReactiveProperty FriendLeaderboardOnCooldown = new BoolReactiveProperty(false);
    public ReadOnlyReactiveProperty<LeaderboardTier> CurrentLeaderboardTier;

    [Inject]
    private void Init() {
        // Runs after field injection, so player is already set; the tier is recomputed on each
        // change of followers.
        CurrentLeaderboardTier = player.Followers.Select(GetLeaderboardTier).ToReadOnlyReactiveProperty();
    }

    public LeaderboardTier GetLeaderboardTier(int followers) {
        // Picks the highest tier reached: 5000 followers passes Newcomer, Streamer and Influencer,
        // so Influencer. Below 0 no tier matches and Last throws.
        return tiers.Last(t => t.MinFollowers <= followers);
    }

    /// <summary>
    /// Asks the backend, which answers on the next frame, and starts the cooldown.
    /// </summary>
    public IObservable<List<LeaderboardEntry>> PopulateGlobalLeaderboard() {
        return Populate(GlobalLeaderboardOnCooldown, GlobalLeaderboardPlayers,
            () => GameBackend.Leaderboard(player.playerId, settings.DisplayedGlobalLeaderboardEntries, ENTRIES_AROUND_PLAYER));
    }

    public IObservable<List<LeaderboardEntry>> PopulateFriendLeaderboard() {
        // The friend ids are taken at call time; with no map yet the list is empty.
        ICollection<string> friends = player.PlayFabToFBIds.Value?.Keys ?? (ICollection<string>)new string[0];
        return Populate(FriendLeaderboardOnCooldown, FriendLeaderboard,
            () => GameBackend.FriendLeaderboard(player.playerId, friends, settings.DisplayedFriendLeaderboardEntries));
    }

    private IObservable<List<LeaderboardEntry>> Populate(BoolReactiveProperty cooldown, Subject<List<LeaderboardEntry>> result,
                                                         Func<List<(GameBackend.Player player, int position)>> fetch) {
        // The cooldown and the submit happen on the call itself; the fetch and the push to result
        // run only when the returned observable is subscribed, once for each subscription.
        cooldown.Value = true;
        Observable.Timer(TimeSpan.FromSeconds(settings.LeaderboardRefreshIntervalSeconds)).Subscribe(_ => cooldown.Value = false);
        GameBackend.SubmitPlayer(player.playerId, player.Avatar.DisplayName.Value, player.Followers.Value);
        return Observable.TimerFrame(1)
            .Select(_ => fetch().Select(r => new LeaderboardEntry {
                PlayerId = r.player.Id,
                DisplayName = r.player.Name,
                Position = r.position,
                StatValue = r.player.Followers
            }).ToList())
            .Do(result.OnNext);
    }

    public LeaderboardAvatarController CreateAvatar(GameObject prefab, Avatar avatar, int ordinal) {
        GameObject avatarObject = instantiator.Instantiate(prefab);
        avatarObject.name = prefab.name + " " + ordinal;
        // The prefab must carry a LeaderboardAvatarController; the object is created through the
        // container, so its injections are filled.
        var controller = avatarObject.GetComponent<LeaderboardAvatarController>();
        controller.Setup(avatar);
        return controller;
    }
}
