/*
 * Drives one row of a leaderboard list, showing an entry's rank, name, score, styling, tier,
 * avatar, country flag and profile picture. A caller fills the row by handing it entry data and
 * ready-made child objects, which it parents under its slots and later destroys. Reset returns the
 * row to its loading state so it can show another entry. SetItemAvatar hides the loading overlay
 * and may enable the avatar button, which opens the avatar popup for the stored player id.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class LeaderboardItem : MonoBehaviour
{
  [SerializeField] private GameObject LoadingOverlay;
  [SerializeField] private Text Rank;
  [SerializeField] private RectTransform TierParent;
  [SerializeField] private RectTransform AvatarParent;
  [SerializeField] private Text PlayerName;
  [SerializeField] public Text FollowerAmount;
  [SerializeField] private Image ProfileImage;
  [SerializeField] private Button ShowAvatarButton;
  [SerializeField] private Image BgColorImage;
  [SerializeField] private Image RankBgImage;
  [SerializeField] private Color Color1st;
  [SerializeField] private Sprite Bg1st;
  [SerializeField] private Color Color2nd;
  [SerializeField] private Sprite Bg2nd;
  [SerializeField] private Color Color3rd;
  [SerializeField] private Sprite Bg3rd;
  [SerializeField] private Color ColorYou;
  [SerializeField] private Sprite BgYou;
  [SerializeField] private Color ColorDefault;
  [SerializeField] private Sprite BgDefault;
  [SerializeField] private GameObject FbImageNode;
  [SerializeField] private Transform CountryFlagParent;

  /// <summary>
  /// Set by SetTexts and read when the avatar button is clicked.
  /// </summary>
  private string leaderboardPlayerId;
  public string LeaderboardPlayerId
  {
    get
    {
      return leaderboardPlayerId;
    }
  }

  /// <summary>
  /// Zero-based, so Rank shows one more than this.
  /// </summary>
  private int position;
  public int Position
  {
    get
    {
      return position;
    }
  }

  private GameObject tierObject;
  private GameObject avatarObject;

  /// <summary>
  /// Captured in Awake so ResetProfileImage can restore the inspector's placeholder after
  /// SetProfileImage changed it.
  /// </summary>
  private Sprite placeholderFBImageSprite;
  private Color placeholderFBImageColor;

  private UIState uiState;
  private LeaderboardAvatarPopupManager leaderboardAvatarPopupManager;
  private GameObject countryFlag;
  /// <summary>
  /// Kept so Reset can stop the name following a property before the row shows another entry.
  /// </summary>
  private IDisposable playerNameBinding;
  /// <summary>
  /// This row's own material copy from the last SetProfileImage call.
  /// </summary>
  private Material profileMaterial;

  private void Awake()
  {
    this.placeholderFBImageColor = this.ProfileImage.color;
    this.placeholderFBImageSprite = this.ProfileImage.sprite;
  }

  public void BindShowAvatarButton(UIState us, LeaderboardAvatarPopupManager lbapm)
  {
    uiState = us;
    leaderboardAvatarPopupManager = lbapm;

    ShowAvatarButton
        .OnClickAsObservable()
        .Subscribe(_ =>
        {
          // The popup is set up before the menu opens so it shows this row's player; the
          // subscription lasts as long as this object.
          leaderboardAvatarPopupManager.SetupForAvatar(leaderboardPlayerId);

          uiState.OpenMenu(Menu.LeaderboardAvatar);
        })
        .AddTo(this);
  }

  public void BindToPlayerName(ReactiveProperty<string> nameProperty)
  {
    playerNameBinding = nameProperty
        .SubscribeToText(PlayerName)
        .AddTo(this);
  }

  /// <summary>
  /// Leaves the avatar button disabled; only SetItemAvatar enables it again. The tier is left in
  /// place and replaced by the next SetTier.
  /// </summary>
  public void Reset()
  {
    DestroyAvatarElements();
    playerNameBinding?.Dispose();
    ResetProfileImage();
    LoadingOverlay.SetActive(true);
    ShowAvatarButton.interactable = false;

    if (countryFlag != null)
    {
      Destroy(countryFlag);
      countryFlag = null;
    }
  }

  public void SetAppearanceByType(LeaderboardItemType leaderboardItemType)
  {
    // Any value not listed keeps the previous color and sprite.
    switch (leaderboardItemType)
    {
      case LeaderboardItemType.FIRST:
        BgColorImage.color = Color1st;
        RankBgImage.sprite = Bg1st;
        break;
      case LeaderboardItemType.SECOND:
        BgColorImage.color = Color2nd;
        RankBgImage.sprite = Bg2nd;
        break;
      case LeaderboardItemType.THIRD:
        BgColorImage.color = Color3rd;
        RankBgImage.sprite = Bg3rd;
        break;
      case LeaderboardItemType.YOU:
        BgColorImage.color = ColorYou;
        RankBgImage.sprite = BgYou;
        break;
      case LeaderboardItemType.DEFAULT:
        BgColorImage.color = ColorDefault;
        RankBgImage.sprite = BgDefault;
        break;
    }
  }

  public void SetTexts(LeaderboardEntry le)
  {
    leaderboardPlayerId = le.PlayerId;
    position = le.Position;
    // For example, Position 0 shows "1." and Position 4 shows "5.".
    Rank.text = (le.Position + 1) + ".";
    PlayerName.text = le.DisplayName;
    FollowerAmount.text = le.StatValue.ToString();
  }

  public void HideLoadingOverlay()
  {
    LoadingOverlay.SetActive(false);
  }

  public void SetTier(GameObject tier)
  {
    // The row owns its tier object, so the old one is destroyed before the new one takes the slot.
    if (tierObject != null)
    {
      tierObject.DestroyAndNotify();
    }

    tierObject = tier;
    tierObject.transform.SetParent(TierParent, false);
  }

  public void SetItemAvatar(LeaderboardAvatarController lac, bool playerSelf)
  {
    DestroyAvatarElements();

    avatarObject = lac.gameObject;

    avatarObject.transform.SetParent(AvatarParent, false);
    HideLoadingOverlay();

    // For the player's own row the button keeps its state, which is disabled after Reset.
    if (!playerSelf)
    {
      ShowAvatarButton.interactable = true;
    }
  }

  public void SetCountryFlag(GameObject countryFlagObject)
  {
    // The previous flag is destroyed by Reset, not here.
    countryFlag = countryFlagObject;
    countryFlag.transform.SetParent(CountryFlagParent, false);
  }

  public void ResetProfileImage()
  {
    ProfileImage.sprite = placeholderFBImageSprite;
    ProfileImage.color = placeholderFBImageColor;
    FbImageNode.SetActive(false);
  }

  public void SetProfileImage(Texture tex)
  {
    // Clearing the sprite and using white lets the texture set on the material show untinted.
    ProfileImage.sprite = null;
    ProfileImage.color = Color.white;

    // A copy is changed so other images sharing the original material keep their look.
    Material mat = new Material(ProfileImage.material);
    mat.SetTexture("_MainTex", tex);
    ProfileImage.material = mat;
    // The copy made by the last call is shown no more.
    if (profileMaterial != null)
      Destroy(profileMaterial);
    profileMaterial = mat;
    FbImageNode.SetActive(true);
  }

  /// <summary>
  /// Removes the tier and avatar objects this row owns.
  /// </summary>
  public void Destroy()
  {
    if (tierObject != null)
    {
      tierObject.DestroyAndNotify();
    }

    DestroyAvatarElements();
  }

  private void DestroyAvatarElements()
  {
    if (avatarObject != null)
    {
      avatarObject.DestroyAndNotify();
    }
  }
}
