using UnityEngine;

/// <summary>
/// The avatar figure shown in a leaderboard row or popup.
/// </summary>
public class LeaderboardAvatarController : MonoBehaviour {
    public Avatar Avatar { get; private set; }

    public void Setup(Avatar avatar) {
        Avatar = avatar;
    }
}
