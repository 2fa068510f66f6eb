using UnityEngine;

/// <summary>
/// An avatar figure other than the player's own, such as a preview, playing an idle animation.
/// </summary>
public class OtherAvatarController : MonoBehaviour {
    public Avatar Avatar { get; private set; }
    public string IdleAnimation { get; private set; }

    public void Setup(Avatar avatar, string idleAnimation) {
        Avatar = avatar;
        IdleAnimation = idleAnimation;
    }
}
