using Facebook.Unity;
using Firebase.Analytics;
using Firebase.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using UniRx;
using Zenject;

/// <summary>
/// Drives every bundle offer popup from reactive streams; all subscriptions are tied to this
/// component's lifetime with AddTo, so they end when it is destroyed.
/// </summary>
public class OfferManager : MonoBehaviour
{
	[Inject]
	private OfferService offerService;

	[Inject]
	private IAPService IAPs;

	[Inject]
	private PlayerData player;

	[Inject]
	private UIState uiState;

	[Inject]
	private GameInstantiator instantiator;

	[Inject]
	private GameSettings settings;

	[Inject]
	private AvatarAssetManager avatarAssetManager;

	[Inject]
	private ClothStarsService clothStars;

	[Inject]
	private LocalizationService loc;

	[Inject]
	private GameService game;

	[SerializeField]
	private GameObject OfferMainHUDButton;

	[SerializeField]
	private Text OfferTimerHUDText;

	[SerializeField]
	private UIBundleOfferPopup[] BundleOfferPopups;

	[SerializeField]
	private GameObject GemRewardPrefab;

	[SerializeField]
	private GameObject CoinRewardPrefab;

	[SerializeField]
	private GameObject LikeRewardPrefab;

	private OtherAvatarController[] m_offerAvatar;

	private List<GameObject> m_offerObjects = new List<GameObject>();

	private Dictionary<int, Transform> m_offerExtraResourceTransform = new Dictionary<int, Transform>();

	private void Start()
	{
		// One preview avatar slot per popup, filled only while the bundle offer menu is open.
		m_offerAvatar = new OtherAvatarController[global::System.Linq.Enumerable.Count(BundleOfferPopups)];
		for (int i = 0; i < global::System.Linq.Enumerable.Count(BundleOfferPopups); i++)
		{
			for (int j = 0; j < global::System.Linq.Enumerable.Count(BundleOfferPopups[i].ExtraRewardNodes); j++)
			{
				// Extra reward slots are keyed by popup index times that popup's node count plus
				// slot index; with three nodes per popup, popup 1 slot 2 is key 5. This key must
				// match the j + i * 3 used when creating extra rewards.
				m_offerExtraResourceTransform[j + i * global::System.Linq.Enumerable.Count(BundleOfferPopups[i].ExtraRewardNodes)] = BundleOfferPopups[i].ExtraRewardNodes[j];
			}
		}
		bindOfferMainHUD();
		for (int k = 0; k < global::System.Linq.Enumerable.Count(BundleOfferPopups); k++)
		{
			bindBundleOffers(k);
			bindSetupFromAppStore(k);
			bindOfferTimer(k);
			bindBuying(k);
			bindOfferTexts(k);
			bindOfferAvatar(k);
			bindOfferClothStars(k);
		}
		bindCreateOfferUIElements();
		bindAutoBundleOffer();
	}

	private void bindBundleOffers(int i)
	{
		ObservableExtensions.Subscribe(offerService.CurrentOfferData, delegate(List<OfferData> cod)
		{
			// A popup is shown only when the offer list has an entry at its index; extra popups
			// stay hidden.
			BundleOfferPopups[i].gameObject.SetActive(cod.Count > i);
		}).AddTo(this);
	}

	private void bindSetupFromAppStore(int i)
	{
		// Prices are read only after store product data has been fetched and a non-empty offer
		// exists at this index; before that the store items would carry no price.
		ObservableExtensions.Subscribe(global::UniRx.Observable.Where(global::UniRx.Observable.CombineLatest(IAPs.ProductDataFetched, offerService.CurrentOfferData, (bool fetched, List<OfferData> od) => fetched && od.Count > i && od[i] != OfferData.EMPTY), (bool shouldSetupPrice) => shouldSetupPrice), delegate
		{
			setupIAPFromAppStore(i);
		}).AddTo(this);
	}

	private void bindOfferMainHUD()
	{
		RXExt.SubscribeToActive(offerService.OfferOn, OfferMainHUDButton).AddTo(this);
		// Closes the offer menu if the offer ends while it is open, so the player is not left on
		// an expired offer.
		ObservableExtensions.Subscribe(global::UniRx.Observable.Where(offerService.OfferOn, (bool offerOn) => !offerOn && uiState.MenuOpen.Value == Menu.BundleOffer), delegate
		{
			uiState.MenuOpen.Value = Menu.None;
		}).AddTo(this);
		UnityUIComponentExtensions.SubscribeToText(global::UniRx.Observable.DistinctUntilChanged(global::UniRx.Observable.Select(player.OfferTimer, (float obj) => HudManager.formatSeconds(obj))), OfferTimerHUDText).AddTo(this);
	}

	private void bindOfferTimer(int i)
	{
		UnityUIComponentExtensions.SubscribeToText(global::UniRx.Observable.DistinctUntilChanged(global::UniRx.Observable.Select(player.OfferTimer, (float obj) => HudManager.formatSeconds(obj))), BundleOfferPopups[i].OfferTimerText).AddTo(this);
	}

	private void bindCreateOfferUIElements()
	{
		ObservableExtensions.Subscribe(global::UniRx.Observable.Where(offerService.CurrentOfferData, (List<OfferData> cod) => cod.Count > 0), delegate(List<OfferData> co)
		{
			createOfferUIElements(co);
		}).AddTo(this);
	}

	private void bindBuying(int i)
	{
		ObservableExtensions.Subscribe(UnityUIComponentExtensions.OnClickAsObservable(BundleOfferPopups[i].BuyButton), delegate
		{
			buy(i);
		}).AddTo(this);
		// A purchase counts for this popup only when both the product ID and the cloth ID match
		// its offer, so two offers sharing a bundle ID with different clothes are told apart. The
		// cloth ID depends on the current avatar gender.
		ObservableExtensions.Subscribe(global::UniRx.Observable.Where(global::UniRx.Observable.Select(IAPs.IAPCompleted, (IAPTransactionState iapTrans) => iapTrans.Item).CombineLatest(offerService.CurrentOfferData, (IAPItem itm, List<OfferData> od) => od.Count > i && itm.ProductID == od[i].BundleID && itm.Reward.Parameter == od[i].getClothID(player.Avatar.gender)), (bool completed) => completed), delegate
		{
			currentOfferBought(i);
		}).AddTo(this);
	}

	private void bindOfferTexts(int i)
	{
		ObservableExtensions.Subscribe(global::UniRx.Observable.Where(offerService.CurrentOfferData, (List<OfferData> cod) => cod.Count > i && !(cod[i] == OfferData.EMPTY)), delegate(List<OfferData> cod)
		{
			setupOfferTexts(cod[i], i);
		}).AddTo(this);
	}

	private void bindOfferAvatar(int i)
	{
		ObservableExtensions.Subscribe(global::UniRx.Observable.Select(global::UniRx.Observable.Where(global::UniRx.Observable.CombineLatest(uiState.MenuOpen, offerService.CurrentOfferData, (Menu m, List<OfferData> od) => new xs<Menu, List<OfferData>>(m, od)), (xs<Menu, List<OfferData>> tuple) => tuple.m == Menu.BundleOffer && tuple.od.Count > i && !(tuple.od[i] == OfferData.EMPTY)), (xs<Menu, List<OfferData>> tuple) => tuple.od[i].getClothID(player.Avatar.gender)), delegate(string id)
		{
			setupOfferAvatar(id, i);
		}).AddTo(this);
		// The preview avatar is released on every transition away from the bundle offer menu,
		// whatever menu comes next.
		ObservableExtensions.Subscribe(global::UniRx.Observable.Where(global::UniRx.Observable.Pairwise(uiState.MenuOpen), (Pair<Menu> pw) => pw.Previous == Menu.BundleOffer), delegate
		{
			releaseOfferAvatar(i);
		}).AddTo(this);
	}

	private void bindOfferClothStars(int i)
	{
		ObservableExtensions.Subscribe(global::UniRx.Observable.Select(global::UniRx.Observable.Where(offerService.CurrentOfferData, (List<OfferData> od) => od.Count > i && !(od[i] == OfferData.EMPTY)), (List<OfferData> od) => od[i].getClothID(player.Avatar.gender)), delegate(string id)
		{
			Dictionary<string, EquippableItemData> allEquippableItemsFromAvatar = avatarAssetManager.GetAllEquippableItemsFromAvatar(player.Avatar);
			if (allEquippableItemsFromAvatar.ContainsKey(id))
			{
				setupOfferStarsUI(allEquippableItemsFromAvatar[id], i);
			}
		}).AddTo(this);
	}

	private void bindAutoBundleOffer()
	{
		// Opens the offer once, when the player reaches level 30 while offers exist and no menu is
		// open. Skip(1) ignores the level value replayed on subscribe, so loading a save already
		// at 30 does not trigger it; Take(1) stops it firing again.
		ObservableExtensions.Subscribe(global::UniRx.Observable.Take(global::UniRx.Observable.Where(global::UniRx.Observable.CombineLatest(global::UniRx.Observable.CombineLatest(global::UniRx.Observable.Where(offerService.CurrentOfferData, (List<OfferData> od) => od.Count > 0), global::UniRx.Observable.Where(global::UniRx.Observable.Skip(player.Level.LevelNumber, 1), (long l) => l == 30L), (List<OfferData> od, long _) => od), uiState.MenuOpen, (List<OfferData> od, Menu m) => m), (Menu m) => m == Menu.None), 1), delegate
		{
			uiState.MenuOpen.Value = Menu.BundleOffer;
		}).AddTo(this);
		// After the welcome-back screen closes, waits half a second, then opens the offer half of
		// the time if offers exist and no other menu is open.
		ObservableExtensions.Subscribe(global::UniRx.Observable.Where(global::UniRx.Observable.WithLatestFrom(global::UniRx.Observable.Delay(global::UniRx.Observable.Where(global::UniRx.Observable.Pairwise(global::UniRx.Observable.DistinctUntilChanged(game.WelcomeBackActive)), (Pair<bool> p) => !p.Current), TimeSpan.FromSeconds(0.5)), offerService.CurrentOfferData, (Pair<bool> _, List<OfferData> od) => od), (List<OfferData> od) => od.Count > 0 && uiState.MenuOpen.Value == Menu.None && UnityEngine.Random.value < 0.5f), delegate
		{
			uiState.MenuOpen.Value = Menu.BundleOffer;
		}).AddTo(this);
	}

	private void setupOfferTexts(OfferData offer, int i)
	{
		BundleOfferPopups[i].OfferDescriptionText.text = loc.Text(offer.LocText);
	}

	private void setupOfferStarsUI(EquippableItemData eid, int i)
	{
		List<ClothStars> clothesStarsForTags = clothStars.getClothesStarsForTags(eid.tags, false);
		int num = 0;
		int num2 = 0;
		int num3 = 0;
		foreach (ClothStars item in clothesStarsForTags)
		{
			if (item.Type == ClothStarsType.GymStars)
			{
				num += item.Amount;
			}
			else if (item.Type == ClothStarsType.NightclubStars)
			{
				num2 += item.Amount;
			}
			else
			{
				num3 += item.Amount;
			}
		}
		BundleOfferPopups[i].NightClubBonus.SetActive(num2 > 0);
		BundleOfferPopups[i].GymBonus.SetActive(num > 0);
		BundleOfferPopups[i].LocationBonus.SetActive(num > 0 || num2 > 0);
		// The location bonus shows the larger of the gym and nightclub star totals; with gym 3 and
		// nightclub 5 it uses 5.
		int num4 = ((num <= num2) ? num2 : num);
		BundleOfferPopups[i].BonusLikeBoostText.gameObject.SetActive(num4 > 0);
		// The like bonus multiplier is shown as a percentage gain; a bonus of 1.25 is displayed as
		// "+25%".
		BundleOfferPopups[i].GeneralLikeBoostText.text = "+" + Convert.ToInt32((clothStars.StarsToLikeBonus(num3) - 1f) * 100f).ToString() + "%";
		BundleOfferPopups[i].BonusLikeBoostText.text = "+" + Convert.ToInt32((clothStars.StarsToLikeBonus(num4) - 1f) * 100f).ToString() + "%";
	}

	private void buy(int i)
	{
		IAPItem value;
		// Purchase is allowed only while the offer is on and the bundle is a known store item.
		if (offerService.OfferOn.Value && IAPService.Items.TryGetValue(offerService.CurrentOfferData.Value[i].BundleID, out value))
		{
			if (value.Reward.Type == RewardType.addToCloth)
			{
				// Cloth rewards get the cloth ID for the avatar's current gender written into the
				// shared store item before buying, and the completion check compares against that
				// same value.
				value.Reward.Parameter = offerService.CurrentOfferData.Value[i].getClothID(player.Avatar.gender);
			}
			IAPs.BuyIAP(value, "offer");
		}
	}

	private void setupIAPFromAppStore(int i)
	{
		OfferData offerData = offerService.CurrentOfferData.Value[i];
		// Hidden until an old-price product is found in the store items, so a missing reference
		// shows no strike-through price.
		BundleOfferPopups[i].OldPrice.SetActive(false);
		IAPItem value;
		if (IAPService.Items.TryGetValue(offerData.BundleID, out value))
		{
			Dictionary<string, string> dictionary = value.asDictionary();
			if (dictionary.ContainsKey("Price"))
			{
				BundleOfferPopups[i].OfferPriceText.text = dictionary["Price"];
			}
		}
		if (!string.IsNullOrEmpty(offerData.OldPriceBundleID) && IAPService.Items.TryGetValue(offerData.OldPriceBundleID, out value))
		{
			BundleOfferPopups[i].OldPrice.SetActive(true);
			Dictionary<string, string> dictionary2 = value.asDictionary();
			if (dictionary2.ContainsKey("Price"))
			{
				BundleOfferPopups[i].OldPriceText.text = dictionary2["Price"];
			}
		}
	}

	private void currentOfferBought(int i)
	{
		// After a purchase: notify, close the menu, remove the extra reward objects, end the offer
		// timer and record the prestige count at purchase time.
		uiState.Notifications.OnNext(new NotificationBanner(loc.Text("IapNotification.Completed.Text", loc.Text(offerService.CurrentOfferData.Value[i].LocTitle, new object[0])), null));
		uiState.MenuOpen.Value = Menu.None;
		cleanUpOfferItems();
		player.OfferTimer.Value = 0f;
		player.LastOfferBoughtPrestiges.Value = player.PrestigesDone.Value;
	}

	private void createOfferUIElements(List<OfferData> ods)
	{
		// Old extra reward objects are destroyed before new ones are built, so repeated offer
		// updates do not stack duplicates.
		cleanUpOfferItems();
		for (int i = 0; i < ods.Count; i++)
		{
			IAPItem value;
			if (!(ods[i] == OfferData.EMPTY) && IAPService.Items.TryGetValue(ods[i].BundleID, out value))
			{
				for (int j = 0; j < value.ExtraRewards.Count; j++)
				{
					Reward reward = value.ExtraRewards[j];
					if (reward.Type != RewardType.none)
					{
						// Extra rewards with no matching slot are skipped in
						// createExtraOfferUIElements, so an item with more extra rewards than
						// slots shows only the first ones.
						createExtraOfferUIElements(reward, j + i * 3);
					}
				}
			}
		}
	}

	private void setupOfferAvatar(string clothID, int i)
	{
		// A clone is dressed for the preview, so the player's own avatar is not changed.
		Avatar avatar = player.Avatar.Clone();
		Dictionary<string, EquippableItemData> allEquippableItemsFromAvatar = avatarAssetManager.GetAllEquippableItemsFromAvatar(avatar);
		if (allEquippableItemsFromAvatar.ContainsKey(clothID))
		{
			EquippableItemData eid = allEquippableItemsFromAvatar[clothID];
			avatarAssetManager.EquipAvatarItem(avatar, eid);
			releaseOfferAvatar(i);
			m_offerAvatar[i] = avatarAssetManager.GetNpcAvatar(avatar, true, "ui", 0, BundleOfferPopups[i].MainRewardNode, "Generic_Idle2", "Avatar_Bundle");
		}
	}

	private void releaseOfferAvatar(int i)
	{
		if (m_offerAvatar[i] != null)
		{
			avatarAssetManager.ReleaseAvatar(m_offerAvatar[i]);
			m_offerAvatar[i] = null;
		}
	}

	private void createExtraOfferUIElements(Reward r, int pos)
	{
		Transform value;
		if (!m_offerExtraResourceTransform.TryGetValue(pos, out value))
		{
			return;
		}
		// Only gems, coin multipliers and like multipliers have prefabs; other reward types are
		// not shown.
		switch (r.Type)
		{
		case RewardType.addToGems:
		{
			GameObject gameObject2 = instantiateAndSetParent(GemRewardPrefab, value);
			setupExtraOffer(gameObject2, r.Amount.ToString(), null);
			m_offerObjects.Add(gameObject2);
			break;
		}
		case RewardType.multiplyCoins:
		{
			GameObject gameObject3 = instantiateAndSetParent(CoinRewardPrefab, value);
			setupExtraOffer(gameObject3, string.Empty, r);
			m_offerObjects.Add(gameObject3);
			break;
		}
		case RewardType.multiplyPrestigeLikes:
		{
			GameObject gameObject = instantiateAndSetParent(LikeRewardPrefab, value);
			setupExtraOffer(gameObject, string.Empty, r);
			m_offerObjects.Add(gameObject);
			break;
		}
		}
	}

	private void setupExtraOffer(GameObject g, string s, Reward reward = null)
	{
		OfferResourceItem component = g.GetComponent<OfferResourceItem>();
		component.Setup(player, settings, s, reward);
	}

	private GameObject instantiateAndSetParent(GameObject prefab, Transform t)
	{
		GameObject gameObject = instantiator.Instantiate(prefab);
		// Passing false keeps the prefab's local layout under the slot instead of preserving its
		// world position.
		gameObject.transform.SetParent(t, false);
		return gameObject;
	}

	private void cleanUpOfferItems()
	{
		for (int i = 0; i < m_offerObjects.Count; i++)
		{
			RXExt.DestroyAndNotify(m_offerObjects[i]);
		}
		m_offerObjects.Clear();
	}
}
