/*
 * Fills the popup from the social platform's known players: name, tier, and an avatar figure made
 * through the leaderboard service and placed under AvatarParent, replacing any figure shown
 * before.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

/// <summary>
/// The popup that shows another player's avatar, name and tier.
/// </summary>
public class LeaderboardAvatarPopupManager : MonoBehaviour {
    [Inject] private SocialPlatformService socialPlatformService;
    [Inject] private FollowersLeaderboardService leaderboardService;

    [SerializeField] private Text PlayerName;
    [SerializeField] private Text Tier;
    [SerializeField] private Transform AvatarParent;
    [SerializeField] private GameObject MaleAvatarPrefab;
    [SerializeField] private GameObject FemaleAvatarPrefab;

    private GameObject avatarObject;

    public void SetupForAvatar(string playerId) {
        PublicPlayerData data;
        // An unknown id leaves the popup as it was.
        if (!socialPlatformService.AvailablePlayers.TryGetValue(playerId, out data)) {
            return;
        }
        if (avatarObject != null) {
            avatarObject.DestroyAndNotify();
        }
        PlayerName.text = data.avatar.DisplayName.Value;
        Tier.text = data.leaderboardTier.ToString();
        // Any gender other than FEMALE uses the male prefab.
        GameObject prefab = data.avatar.gender == Avatar.Gender.FEMALE ? FemaleAvatarPrefab : MaleAvatarPrefab;
        avatarObject = leaderboardService.CreateAvatar(prefab, data.avatar, 0).gameObject;
        // false keeps the prefab's local layout under the parent.
        avatarObject.transform.SetParent(AvatarParent, false);
    }
}
