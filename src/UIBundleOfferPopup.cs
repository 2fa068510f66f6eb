/*
 * Holds scene references to a bundle offer popup's texts, buy button, reward anchors and bonus
 * objects.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The parts of one bundle offer popup.
/// </summary>
public class UIBundleOfferPopup : MonoBehaviour {
    public Text OfferDescriptionText;
    public Text OfferTimerText;
    public Text OfferPriceText;
    /// <summary>
    /// A GameObject, so the whole old price display can be switched on or off.
    /// </summary>
    public GameObject OldPrice;
    public Text OldPriceText;
    public Button BuyButton;
    public Transform MainRewardNode;
    public Transform[] ExtraRewardNodes;
    public GameObject NightClubBonus;
    public GameObject GymBonus;
    public GameObject LocationBonus;
    public Text GeneralLikeBoostText;
    public Text BonusLikeBoostText;
}
