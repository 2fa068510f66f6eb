/*
 * Builds and keeps up two leaderboard lists in the UI, a global one and a friends one, from entry
 * lists that the leaderboard service pushes. Each rebuild releases the list's pooled items and
 * then adds one item per frame, recording items by player id so that tiers, avatars and Facebook
 * pictures can be attached to them. Enabling a list's container asks the service to fetch again
 * unless that list is on cooldown, and the friends list also needs a Facebook login. Facebook
 * pictures are applied only after a friends build has completed. Logging out clears the pictures
 * and the friends list.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;
using UniRx;
using UniRx.Triggers;

public class FollowersLeaderboardManager : MonoBehaviour
{
	#region attributes
	[Inject]
	FollowersLeaderboardService leaderboardService;

	[Inject]
	GameInstantiator instantiator;

	[Inject]
	SocialPlatformService socialPlatformService;

	[Inject]
	PlayerData player;

	[Inject]
	GameSettings settings;

	[Inject]
	FacebookService facebook;

	[Inject]
	TimeService timeService;

	[Inject]
	UIState uiState;
	#endregion

	#region serialized attributes
	[SerializeField]
	Transform LeaderboardGlobalParent;

	[SerializeField]
	Transform LeaderboardFriendsParent;

	[SerializeField]
	GameObject FemaleItemAvatarPrefab;

	[SerializeField]
	GameObject MaleItemAvatarPrefab;

	[SerializeField]
	GameObject LeaderboardSeparator;

	[SerializeField]
	GameObject LeaderboardItemPrefab;

	[SerializeField]
	LeaderboardAvatarPopupManager lbAvatarPopup;

	[SerializeField]
	Transform LeaderboardPoolParent;

	[SerializeField]
	GameObject LoadingGlobalLeaderboard;

	[SerializeField]
	GameObject LoadingFriendLeaderboard;
	#endregion

	#region attributes not editable by inspector
	/// <summary>
	/// Only one separator exists per global build; ClearGlobalLeaderboard destroys it and nulls
	/// this field, so the next build can add one again.
	/// </summary>
	GameObject globalLeaderboardSeparator;

	/// <summary>
	/// This starts with no value, so the picture pipeline in Start cannot emit until the first
	/// completed friends build forces true.
	/// </summary>
	ReactiveProperty<bool> FriendLeaderboardSetup = Observable.Never<bool>().ToReactiveProperty<bool>();

	/// <summary>
	/// Items are keyed by player id. The picture methods walk both maps, and global rows read the
	/// friends map to see whether a player is a friend.
	/// </summary>
	Dictionary<string, LeaderboardItem> LeaderboardItemsByPlayerId = new Dictionary<string, LeaderboardItem>();
	Dictionary<string, LeaderboardItem> FriendLeaderboardItemsByPlayerId = new Dictionary<string, LeaderboardItem>();

	// The running one-entry-per-frame builds; clearing a list stops its build.
	IDisposable globalLeaderboardBuild, friendLeaderboardBuild;

	GameObjectPool<LeaderboardItem> LeaderboardItemPool;
	#endregion

	#region monobehaviour
	void Start(){
		// The pool prepares 100 items under the pool parent, and released rows return here for
		// reuse.
		LeaderboardItemPool = new GameObjectPool<LeaderboardItem>(
			prefab: LeaderboardItemPrefab,
			initialSize: 100,
			instantiator: instantiator,
			poolParent: LeaderboardPoolParent
		);

		// Each list the service pushes replaces the shown list; SetupLeaderboard clears the old
		// one first.
		leaderboardService.GlobalLeaderboardPlayers
			.Subscribe(ps => SetupLeaderboard(ps, LeaderboardGlobalParent))
			.AddTo(this);
		
		leaderboardService.FriendLeaderboard
			.Subscribe(fl => SetupFriendLeaderboard(fl, LeaderboardFriendsParent))
			.AddTo(this);
		
		// The innermost combine passes only once login is true and a friends build has finished.
		// Its result is then paired with the id map and the profile texture, so a later change to
		// either one reapplies every picture. Because both Where filters drop false, later false
		// values do not stop these emissions.
		Observable.CombineLatest(
			Observable.CombineLatest(
				Observable.CombineLatest(
					facebook.IsLoggedToFacebook 
						.Where(l => l),

					FriendLeaderboardSetup
						.Where(s => s),
						
					(bool l, bool s) => l
				),
				player.PlayFabToFBIds,
				(bool l, Dictionary<string, string> ids) => ids
			),
			facebook.ProfilePicTex,
			(ids, profileTex) => new { Ids = ids, ProfileTex = profileTex }
		)
			.Subscribe(t => SetupFBPictures(t.Ids, t.ProfileTex))
			.AddTo(this);

		facebook.IsLoggedToFacebook
			.Where(l => !l)
			.Subscribe(_ => {
				ResetFBPictures();
				ClearFriendLeaderboard();
				// The list is gone, so the next login may fetch it at once.
				leaderboardService.FriendLeaderboardOnCooldown.Value = false;
				// The picture pipeline's Where drops this false and keeps its last values, so
				// FacebookService.LogOut clears the picture before the login flag.
				FriendLeaderboardSetup.SetValueAndForceNotify(false);
			})
			.AddTo(this);

		// The list is fetched again on each enable while the global list is off cooldown.
		LeaderboardGlobalParent.OnEnableAsObservable()
			.Where(_ => !leaderboardService.GlobalLeaderboardOnCooldown.Value)
			.Subscribe(_ => TriggerGlobalLeaderboardUpdate())
			.AddTo(this);

		LeaderboardFriendsParent.OnEnableAsObservable()
			.Where(_ => !leaderboardService.FriendLeaderboardOnCooldown.Value && facebook.IsLoggedToFacebook.Value)
			.Subscribe(_ => TriggerFriendLeaderboardUpdate())
			.AddTo(this);

		// This fires at most once, on the first id map that arrives while the player is logged in,
		// the friends panel is active in the hierarchy and the friends list is off cooldown.
		player.PlayFabToFBIds
			.Where(_ => !leaderboardService.FriendLeaderboardOnCooldown.Value && facebook.IsLoggedToFacebook.Value && LeaderboardFriendsParent.gameObject.activeInHierarchy) 
			.Take(1)
			.Subscribe(_ => TriggerFriendLeaderboardUpdate())
			.AddTo(this);
	}
	#endregion

	#region leaderboards
	/// <summary>
	/// The spinner stays on until the service pushes a list and SetupLeaderboard hides it.
	/// Subscribing here only starts the request, and results arrive through
	/// GlobalLeaderboardPlayers.
	/// </summary>
	void TriggerGlobalLeaderboardUpdate(){
		ClearGlobalLeaderboard();
		LoadingGlobalLeaderboard.SetActive(true);
		leaderboardService.PopulateGlobalLeaderboard()
			.Subscribe()
			.AddTo(this);
	}

	void TriggerFriendLeaderboardUpdate(){
		ClearFriendLeaderboard();
		LoadingFriendLeaderboard.SetActive(true);
		leaderboardService.PopulateFriendLeaderboard()
			.Subscribe()
			.AddTo(this);
	}

	LeaderboardItem GetLeaderboardItemInstance(){
		return LeaderboardItemPool.GetInstance();
	}

	void ReleaseLeaderboardItemInstance(LeaderboardItem item){
		// The item is reset before it goes back to the pool, so a reused row carries no data from
		// its last player.
		item.Reset();
		LeaderboardItemPool.ReleaseInstance(item);
	}

	void SetupFBPictures(Dictionary<string, string> playFabToFBIds, Texture profileTex){
		foreach (var kw in LeaderboardItemsByPlayerId){
			SetupFBPicture(kw.Key, kw.Value, playFabToFBIds, profileTex);
		}

		foreach (var kw in FriendLeaderboardItemsByPlayerId){
			SetupFBPicture(kw.Key, kw.Value, playFabToFBIds, profileTex);
		}
	}

	/// <summary>
	/// A player with a known Facebook id gets the cached png named after that id, loaded at 120 by
	/// 120, and keeps its current image if no texture comes back. The local player, when absent
	/// from the map, gets the live profile texture instead.
	/// </summary>
	void SetupFBPicture(string playFabId, LeaderboardItem lbItem, Dictionary<string, string> playFabToFBIds, Texture profileTex){
		if (playFabToFBIds.ContainsKey(playFabId)){
			string fbId = playFabToFBIds[playFabId];
			Texture2D tex = SaveLoad.LoadPNGAsTexture2D(fbId + ".png", 120, 120);
			if (tex != null){
				lbItem.SetProfileImage(tex);
			}
		}
		else if (playFabId == player.playerId){
			lbItem.SetProfileImage(profileTex);
		}
	}

	void ResetFBPictures(){
		foreach (LeaderboardItem lbItem in LeaderboardItemsByPlayerId.Values.Concat(FriendLeaderboardItemsByPlayerId.Values)){
			lbItem.ResetProfileImage();
		}
	}

	void SetupLeaderboard(List<LeaderboardEntry> ls, Transform container){
		ClearGlobalLeaderboard();
		LoadingGlobalLeaderboard.SetActive(false);
		// LastOrDefault reduces the per-frame build to one value at its end. The handle is kept so
		// that ClearGlobalLeaderboard can stop a build halfway.
		globalLeaderboardBuild = SetupLeaderboardEntries(ls, container)
			.LastOrDefault()
			.Subscribe()
			.AddTo(this);
	}

	void ClearGlobalLeaderboard(){
		// The build is disposed first so that it adds no rows after the items below are released.
		globalLeaderboardBuild?.Dispose();
		if (globalLeaderboardSeparator != null){
			globalLeaderboardSeparator.DestroyAndNotify();
			globalLeaderboardSeparator = null;
		}
		foreach (LeaderboardItem item in LeaderboardItemsByPlayerId.Values){
			ReleaseLeaderboardItemInstance(item);
		}
		LeaderboardItemsByPlayerId.Clear();
	}

	IObservable<bool> SetupLeaderboardEntries(List<LeaderboardEntry> ls, Transform container){
		int prevPos = 0;
		int i = 0;
		// Zip pairs each frame tick with the next entry, so exactly one entry is built per frame.
		// The closure carries the previous position and the index between frames.
		return Observable.EveryUpdate()
			.Zip(ls.ToObservable(), (_, le) => le)
			.Do(le => {
				SetupLeaderboardEntry(le, container, prevPos, i);
				prevPos = le.Position; i++;
			})
			.Select(_ => true);
	}

	void SetupLeaderboardEntry(LeaderboardEntry le, Transform container, int previousPosition, int index){
		LeaderboardTier lt = leaderboardService.GetLeaderboardTier(le.StatValue);

		// A gap in positions adds the separator. For example, with positions 0, 1, 2 and 7, the
		// step from 2 to 7 is 5, which is more than 1, so the separator goes in just before the
		// row at position 7.
		if (le.Position - previousPosition > 1 && globalLeaderboardSeparator == null){
			// show separator
			globalLeaderboardSeparator = instantiator.Instantiate(LeaderboardSeparator);
			globalLeaderboardSeparator.transform.SetParent(container, false);
		}
		// This is false for every player while the friends list has not been built yet.
		bool isFriend = FriendLeaderboardItemsByPlayerId.Keys.Contains(le.PlayerId);

		LeaderboardItem item = CreateLeaderboardItem(le, container, isFriend);

		SetupLeaderboardEntry(item, lt, le, LeaderboardItemsByPlayerId, false, index);

		// The row is recorded only after its text and tier are set, and the avatar step below
		// looks it up in this map.
		LeaderboardItemsByPlayerId[le.PlayerId] = item;
		
		SetupAvatarIfAvailable(le, LeaderboardItemsByPlayerId, index);
	}

	void SetupFriendLeaderboard(List<LeaderboardEntry> ls, Transform container){
		ClearFriendLeaderboard();
		LoadingFriendLeaderboard.SetActive(false);
		friendLeaderboardBuild = SetupFriendLeaderboardEntries(ls, container)
			.LastOrDefault()
			.Subscribe(_ => {
				// The forced notify makes the picture pipeline run again even when the value is
				// already true.
				FriendLeaderboardSetup.SetValueAndForceNotify(true);
			})
			.AddTo(this);
	}

	void ClearFriendLeaderboard(){
		friendLeaderboardBuild?.Dispose();
		// An empty map returns here, after any running build has been stopped.
		if (FriendLeaderboardItemsByPlayerId.Values.Count() == 0)
			return;
		foreach (LeaderboardItem item in FriendLeaderboardItemsByPlayerId.Values){
			ReleaseLeaderboardItemInstance(item);
		}
		FriendLeaderboardItemsByPlayerId.Clear();
	}
	
	IObservable<bool> SetupFriendLeaderboardEntries(List<LeaderboardEntry> ls, Transform container){
		int i = 0;
		return Observable.EveryUpdate()
			.Zip(ls.ToObservable(), (_, le) => le)
			.Do(le => {
				SetupFriendLeaderboardEntry(le, container, i);
				i++;
			})
			.Select(_ => true);
	}

	void SetupFriendLeaderboardEntry(LeaderboardEntry le, Transform container, int index){
		LeaderboardTier lt = leaderboardService.GetLeaderboardTier(le.StatValue);
		
		// The friend flag is true for every row except the local player's.
		LeaderboardItem item = CreateLeaderboardItem(le, container, le.PlayerId != player.playerId, true);

		SetupLeaderboardEntry(item, lt, le, FriendLeaderboardItemsByPlayerId, true, index);
		
		FriendLeaderboardItemsByPlayerId[le.PlayerId] = item;

		SetupAvatarIfAvailable(le, FriendLeaderboardItemsByPlayerId, index);
	}

	void SetupAvatarIfAvailable(LeaderboardEntry le, Dictionary<string, LeaderboardItem> lbItems, int index){
		// The local player's data is built fresh from PlayerData with the current tier and time,
		// while others come from the social platform cache. Players with neither only have their
		// loading overlay hidden.
		if (socialPlatformService.AvailablePlayers.ContainsKey(le.PlayerId) || le.PlayerId == player.playerId){
			PublicPlayerData lbPublicData = le.PlayerId == player.playerId 
				? new PublicPlayerData(){
					playerId = player.playerId, 
					avatar = player.Avatar, 
					leaderboardTier = leaderboardService.GetLeaderboardTier(le.StatValue).Id, 
					timestamp = timeService.NowTicks()
				}
				: socialPlatformService.AvailablePlayers[le.PlayerId];

			SetupPlayerAvatar(lbPublicData, lbItems, index);
		}
		else {
			if (lbItems.ContainsKey(le.PlayerId)){
				lbItems[le.PlayerId].HideLoadingOverlay();
			}
		}
	}

	/// <summary>
	/// Global positions 0 to 2 map straight onto the first item types by cast, which assumes those
	/// enum values line up with positions. The friends list shows no podium styles, and the local
	/// player always uses the YOU style.
	/// </summary>
	LeaderboardItem CreateLeaderboardItem(LeaderboardEntry le, Transform container, bool friend = false, bool friendLeaderboard = false){
		// Example: a global entry at position 1 for another player becomes item type 1, and one at
		// position 5 becomes DEFAULT.
		LeaderboardItemType itemType = (le.PlayerId == player.playerId)
			? LeaderboardItemType.YOU
			: (friendLeaderboard 
				? LeaderboardItemType.DEFAULT
				: (le.Position < 3 
					? (LeaderboardItemType)(le.Position) 
					: LeaderboardItemType.DEFAULT)
			);

		LeaderboardItem item = GetLeaderboardItemInstance();
		item.transform.SetParent(container);
		// SetParent keeps the world transform, which can change the local scale, so the scale is
		// set back to one here.
		item.transform.localScale = Vector3.one;

		LeaderboardItem lbItem = item.GetComponent<LeaderboardItem>();
		lbItem.SetAppearanceByType(itemType);
		if (le.PlayerId == player.playerId){
			lbItem.BindToPlayerName(player.Avatar.DisplayName);
		}
		else {
			lbItem.BindShowAvatarButton(uiState, lbAvatarPopup);
		}
		return lbItem;
	}

	void SetupLeaderboardEntry(LeaderboardItem item, LeaderboardTier lt, LeaderboardEntry le, Dictionary<string, LeaderboardItem> itemsById,  bool friend, int index){
		item.SetTexts(le);

		LeaderboardTier tier = leaderboardService.GetLeaderboardTier(le.StatValue);
		SetItemTier(item, tier);
		if (socialPlatformService.AvailablePlayers.ContainsKey(le.PlayerId)){
			SetupPlayerAvatar(socialPlatformService.AvailablePlayers[le.PlayerId], itemsById, index);
		}
	}

	void SetItemTier(LeaderboardItem item, LeaderboardTier lt){
		// Example: a tier with Id 3 loads "FameTiers/FameTier_3", and each call makes a new
		// instance.
		string resPath = "FameTiers/FameTier_" + lt.Id.ToString();
		GameObject tier = instantiator.Instantiate(resPath);
		item.SetTier(tier);
	}

	void SetupPlayerAvatar(PublicPlayerData lbPlayer, Dictionary<string, LeaderboardItem> itemsById, int index){
		if (itemsById.ContainsKey(lbPlayer.playerId)){
			LeaderboardItem item = itemsById[lbPlayer.playerId];
			SetupAvatar(item, lbPlayer, index);
		}
	}

	void SetupAvatar(LeaderboardItem item, PublicPlayerData lbPlayer, int index){
		// Every gender other than FEMALE uses the male prefab.
		GameObject itemPrefab = lbPlayer.avatar.gender != Avatar.Gender.FEMALE ?
			MaleItemAvatarPrefab : FemaleItemAvatarPrefab;

		LeaderboardAvatarController lbAvatar = leaderboardService.CreateAvatar(
			prefab: itemPrefab,
			avatar: lbPlayer.avatar,
			ordinal: index
		);
		item.SetItemAvatar(lbAvatar, lbPlayer.playerId == player.playerId);
		
		// A flag is loaded from Resources by the lowercased country code, so "US" becomes
		// "Flags/us". A missing resource just leaves the row without a flag.
		if (settings.DisplayLeaderboardFlags && !string.IsNullOrEmpty(lbPlayer.avatar.CountryCode)){
			var prefab = Resources.Load("Flags/" + lbPlayer.avatar.CountryCode.ToLowerInvariant()) as GameObject;
			if (prefab != null){
				var flag = instantiator.Instantiate(prefab);
				item.SetCountryFlag(flag);
			}
		}	
	}
	#endregion
}
