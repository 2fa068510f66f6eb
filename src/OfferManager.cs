/*
 * Drives the bundle-offer popups and their HUD button. Start binds each popup slot i to the offer
 * service's current offer list, the store's product data, the player's offer timer and the open
 * menu. While the list has a non-empty entry at i, the popup shows its price, description,
 * cloth-star bonuses, a preview avatar and spawned extra-reward items. A completed purchase that
 * matches slot i posts a notification, closes the menu, clears the spawned items, zeroes the timer
 * and records the prestige count. The popup also opens by itself, at most once on reaching level
 * 30, and half the time after the welcome-back screen closes.
 */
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
		// One avatar slot per popup, so releaseOfferAvatar can index it by popup number before any
		// avatar exists.
		m_offerAvatar = new OtherAvatarController[BundleOfferPopups.Length];
		for (int i = 0; i < BundleOfferPopups.Length; i++)
		{
			for (int j = 0; j < BundleOfferPopups[i].ExtraRewardNodes.Length; j++)
			{
				// Flattens popup i's reward nodes into one key space: with three nodes per popup,
				// popup 1 node 2 gets key 5. createOfferUIElements computes keys with a fixed 3,
				// so the slots line up when each popup has three nodes.
				m_offerExtraResourceTransform[j + i * BundleOfferPopups[i].ExtraRewardNodes.Length] = BundleOfferPopups[i].ExtraRewardNodes[j];
			}
		}
		// The HUD button is bound once; the loop below binds each popup to its own index.
		bindOfferMainHUD();
		for (int k = 0; k < BundleOfferPopups.Length; k++)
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
		offerService.CurrentOfferData.Subscribe(cod =>
		{
			// Popup i is visible only while the list has more than i entries, so two offers show
			// popups 0 and 1.
			BundleOfferPopups[i].gameObject.SetActive(cod.Count > i);
		}).AddTo(this);
	}

	private void bindSetupFromAppStore(int i)
	{
		// CombineLatest re-checks whenever either the fetch flag or the offer list changes, so
		// prices are filled once both are ready, and again after each list change.
		IAPs.ProductDataFetched
			.CombineLatest(offerService.CurrentOfferData, (fetched, od) => fetched && od.Count > i && od[i] != OfferData.EMPTY)
			.Where(shouldSetupPrice => shouldSetupPrice)
			.Subscribe(_ =>
			{
				setupIAPFromAppStore(i);
			}).AddTo(this);
	}

	private void bindOfferMainHUD()
	{
		offerService.OfferOn.SubscribeToActive(OfferMainHUDButton).AddTo(this);
		// Closes the popup if the offer switches off while the bundle menu is open.
		offerService.OfferOn
			.Where(offerOn => !offerOn && uiState.MenuOpen.Value == Menu.BundleOffer)
			.Subscribe(_ =>
			{
				uiState.MenuOpen.Value = Menu.None;
			}).AddTo(this);
		// DistinctUntilChanged skips timer ticks whose formatted text does not change.
		player.OfferTimer
			.Select(seconds => HudManager.formatSeconds(seconds))
			.DistinctUntilChanged()
			.SubscribeToText(OfferTimerHUDText)
			.AddTo(this);
	}

	private void bindOfferTimer(int i)
	{
		player.OfferTimer
			.Select(seconds => HudManager.formatSeconds(seconds))
			.DistinctUntilChanged()
			.SubscribeToText(BundleOfferPopups[i].OfferTimerText)
			.AddTo(this);
	}

	private void bindCreateOfferUIElements()
	{
		offerService.CurrentOfferData
			.Where(cod => cod.Count > 0)
			.Subscribe(co =>
			{
				createOfferUIElements(co);
			}).AddTo(this);
	}

	private void bindBuying(int i)
	{
		BundleOfferPopups[i].BuyButton.OnClickAsObservable().Subscribe(_ =>
		{
			buy(i);
		}).AddTo(this);
		// A purchase counts for slot i only if its product ID is this offer's bundle and its
		// reward parameter is the gender-specific cloth ID that buy writes into the item.
		IAPs.IAPCompleted
			.Select(iapTrans => iapTrans.Item)
			.CombineLatest(offerService.CurrentOfferData, (itm, od) => od.Count > i && itm.ProductID == od[i].BundleID && itm.Reward.Parameter == od[i].getClothID(player.Avatar.gender))
			.Where(completed => completed)
			.Subscribe(_ =>
			{
				currentOfferBought(i);
			}).AddTo(this);
	}

	private void bindOfferTexts(int i)
	{
		offerService.CurrentOfferData
			.Where(cod => cod.Count > i && cod[i] != OfferData.EMPTY)
			.Subscribe(cod =>
			{
				setupOfferTexts(cod[i], i);
			}).AddTo(this);
	}

	private void bindOfferAvatar(int i)
	{
		// The preview avatar is built only while the bundle menu is open and slot i holds an
		// offer.
		uiState.MenuOpen
			.CombineLatest(offerService.CurrentOfferData, (m, od) => new { m, od })
			.Where(tuple => tuple.m == Menu.BundleOffer && tuple.od.Count > i && tuple.od[i] != OfferData.EMPTY)
			.Select(tuple => tuple.od[i].getClothID(player.Avatar.gender))
			.Subscribe(id =>
			{
				setupOfferAvatar(id, i);
			}).AddTo(this);
		// Pairwise fires on every change away from the bundle menu, which releases the preview
		// avatar.
		uiState.MenuOpen
			.Pairwise()
			.Where(pw => pw.Previous == Menu.BundleOffer)
			.Subscribe(_ =>
			{
				releaseOfferAvatar(i);
			}).AddTo(this);
	}

	private void bindOfferClothStars(int i)
	{
		offerService.CurrentOfferData
			.Where(od => od.Count > i && od[i] != OfferData.EMPTY)
			.Select(od => od[i].getClothID(player.Avatar.gender))
			.Subscribe(id =>
			{
				Dictionary<string, EquippableItemData> allEquippableItemsFromAvatar = avatarAssetManager.GetAllEquippableItemsFromAvatar(player.Avatar);
				// If the cloth is not among the avatar's equippable items, the star UI keeps its
				// previous state.
				if (allEquippableItemsFromAvatar.ContainsKey(id))
				{
					setupOfferStarsUI(allEquippableItemsFromAvatar[id], i);
				}
			}).AddTo(this);
	}

	private void bindAutoBundleOffer()
	{
		// Skip(1) drops the level value present at subscription, so only a later change to 30
		// counts; Take(1) then opens the menu once, as soon as no other menu is open.
		offerService.CurrentOfferData
			.Where(od => od.Count > 0)
			.CombineLatest(player.Level.LevelNumber.Skip(1).Where(l => l == 30L), (od, _) => od)
			.CombineLatest(uiState.MenuOpen, (od, m) => m)
			.Where(m => m == Menu.None)
			.Take(1)
			.Subscribe(_ =>
			{
				uiState.MenuOpen.Value = Menu.BundleOffer;
			}).AddTo(this);
		// After DistinctUntilChanged and Pairwise, this passes only the change from active to
		// inactive; after a half-second delay the menu opens if offers exist, no menu is open and
		// a coin flip succeeds.
		game.WelcomeBackActive
			.DistinctUntilChanged()
			.Pairwise()
			.Where(p => !p.Current)
			.Delay(TimeSpan.FromSeconds(0.5))
			.WithLatestFrom(offerService.CurrentOfferData, (_, od) => od)
			.Where(od => od.Count > 0 && uiState.MenuOpen.Value == Menu.None && UnityEngine.Random.value < 0.5f)
			.Subscribe(_ =>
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
		int gymStars = 0;
		int nightclubStars = 0;
		int generalStars = 0;
		// Stars are summed by type; any type other than gym or nightclub counts as general.
		foreach (ClothStars item in clothesStarsForTags)
		{
			if (item.Type == ClothStarsType.GymStars)
			{
				gymStars += item.Amount;
			}
			else if (item.Type == ClothStarsType.NightclubStars)
			{
				nightclubStars += item.Amount;
			}
			else
			{
				generalStars += item.Amount;
			}
		}
		BundleOfferPopups[i].NightClubBonus.SetActive(nightclubStars > 0);
		BundleOfferPopups[i].GymBonus.SetActive(gymStars > 0);
		BundleOfferPopups[i].LocationBonus.SetActive(gymStars > 0 || nightclubStars > 0);
		// The location boost uses the larger of the two location totals: gym 2 and nightclub 3
		// gives 3.
		int locationStars = ((gymStars <= nightclubStars) ? nightclubStars : gymStars);
		BundleOfferPopups[i].BonusLikeBoostText.gameObject.SetActive(locationStars > 0);
		// Turns the like multiplier into a percentage: a bonus of 1.25 becomes (1.25 - 1) * 100 =
		// "+25%".
		BundleOfferPopups[i].GeneralLikeBoostText.text = "+" + Convert.ToInt32((clothStars.StarsToLikeBonus(generalStars) - 1f) * 100f).ToString() + "%";
		BundleOfferPopups[i].BonusLikeBoostText.text = "+" + Convert.ToInt32((clothStars.StarsToLikeBonus(locationStars) - 1f) * 100f).ToString() + "%";
	}

	private void buy(int i)
	{
		IAPItem item;
		// Purchases start only while the offer is on and the bundle ID is a known IAP item.
		if (offerService.OfferOn.Value && IAPService.Items.TryGetValue(offerService.CurrentOfferData.Value[i].BundleID, out item))
		{
			if (item.Reward.Type == RewardType.addToCloth)
			{
				// Writes the gender-specific cloth ID into the item's reward, which is the value
				// bindBuying compares when the purchase completes.
				item.Reward.Parameter = offerService.CurrentOfferData.Value[i].getClothID(player.Avatar.gender);
			}
			IAPs.BuyIAP(item, "offer");
		}
	}

	private void setupIAPFromAppStore(int i)
	{
		OfferData offerData = offerService.CurrentOfferData.Value[i];
		// The old price is hidden first and shown again only when a second bundle ID is set and
		// resolves to an item.
		BundleOfferPopups[i].OldPrice.SetActive(false);
		IAPItem item;
		if (IAPService.Items.TryGetValue(offerData.BundleID, out item))
		{
			Dictionary<string, string> details = item.asDictionary();
			if (details.ContainsKey("Price"))
			{
				BundleOfferPopups[i].OfferPriceText.text = details["Price"];
			}
		}
		if (!string.IsNullOrEmpty(offerData.OldPriceBundleID) && IAPService.Items.TryGetValue(offerData.OldPriceBundleID, out item))
		{
			BundleOfferPopups[i].OldPrice.SetActive(true);
			Dictionary<string, string> oldPriceDetails = item.asDictionary();
			if (oldPriceDetails.ContainsKey("Price"))
			{
				BundleOfferPopups[i].OldPriceText.text = oldPriceDetails["Price"];
			}
		}
	}

	private void currentOfferBought(int i)
	{
		// The notification text embeds the localized title of offer i.
		uiState.Notifications.OnNext(new NotificationBanner(loc.Text("IapNotification.Completed.Text", loc.Text(offerService.CurrentOfferData.Value[i].LocTitle)), null));
		uiState.MenuOpen.Value = Menu.None;
		cleanUpOfferItems();
		// Zeroing the timer and storing the current prestige count mark the offer as used.
		player.OfferTimer.Value = 0f;
		player.LastOfferBoughtPrestiges.Value = player.PrestigesDone.Value;
	}

	private void createOfferUIElements(List<OfferData> ods)
	{
		// Each new offer list removes all earlier reward objects before building the new set.
		cleanUpOfferItems();
		for (int i = 0; i < ods.Count; i++)
		{
			IAPItem item;
			if (ods[i] != OfferData.EMPTY && IAPService.Items.TryGetValue(ods[i].BundleID, out item))
			{
				for (int j = 0; j < item.ExtraRewards.Count; j++)
				{
					Reward reward = item.ExtraRewards[j];
					if (reward.Type != RewardType.none)
					{
						// Reward j of offer i goes to slot j + i * 3, and rewards of type none
						// leave their slot empty.
						createExtraOfferUIElements(reward, j + i * 3);
					}
				}
			}
		}
	}

	private void setupOfferAvatar(string clothID, int i)
	{
		// A clone is dressed, so previewing the cloth leaves the player's own avatar unchanged.
		Avatar avatar = player.Avatar.Clone();
		Dictionary<string, EquippableItemData> allEquippableItemsFromAvatar = avatarAssetManager.GetAllEquippableItemsFromAvatar(avatar);
		if (allEquippableItemsFromAvatar.ContainsKey(clothID))
		{
			EquippableItemData eid = allEquippableItemsFromAvatar[clothID];
			avatarAssetManager.EquipAvatarItem(avatar, eid);
			// Any earlier preview avatar for this popup is released before the new one replaces
			// it.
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
		Transform slot;
		// Positions with no matching reward node are skipped.
		if (!m_offerExtraResourceTransform.TryGetValue(pos, out slot))
		{
			return;
		}
		// Only gem, coin-multiplier and like-multiplier rewards get a visual; other types create
		// nothing.
		switch (r.Type)
		{
		case RewardType.addToGems:
		{
			GameObject rewardObject = instantiateAndSetParent(GemRewardPrefab, slot);
			// Gems show their amount as text, while the multiplier rewards pass the reward itself
			// with empty text.
			setupExtraOffer(rewardObject, r.Amount.ToString(), null);
			m_offerObjects.Add(rewardObject);
			break;
		}
		case RewardType.multiplyCoins:
		{
			GameObject rewardObject = instantiateAndSetParent(CoinRewardPrefab, slot);
			setupExtraOffer(rewardObject, string.Empty, r);
			m_offerObjects.Add(rewardObject);
			break;
		}
		case RewardType.multiplyPrestigeLikes:
		{
			GameObject rewardObject = instantiateAndSetParent(LikeRewardPrefab, slot);
			setupExtraOffer(rewardObject, string.Empty, r);
			m_offerObjects.Add(rewardObject);
			break;
		}
		}
	}

	private void setupExtraOffer(GameObject g, string s, Reward reward = null)
	{
		g.GetComponent<OfferResourceItem>().Setup(player, settings, s, reward);
	}

	private GameObject instantiateAndSetParent(GameObject prefab, Transform t)
	{
		GameObject instance = instantiator.Instantiate(prefab);
		// Passing false keeps the prefab's local layout instead of its world position.
		instance.transform.SetParent(t, false);
		return instance;
	}

	private void cleanUpOfferItems()
	{
		for (int i = 0; i < m_offerObjects.Count; i++)
		{
			m_offerObjects[i].DestroyAndNotify();
		}
		// The list is cleared after destroying, so it never holds destroyed objects.
		m_offerObjects.Clear();
	}
}
