using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// The player's Facebook login, profile picture and friends.
/// </summary>
public class FacebookService {
    [Inject] private PlayerData player;

    public BoolReactiveProperty IsLoggedToFacebook = new BoolReactiveProperty(false);
    public ReactiveProperty<Texture> ProfilePicTex = new ReactiveProperty<Texture>();

    /// <summary>
    /// After login the picture is fetched and the friends' game ids are looked up by their Facebook ids.
    /// </summary>
    public void LogIn() {
        FacebookSignIn.LogIn();
        IsLoggedToFacebook.Value = true;
        ProfilePicTex.Value = FacebookSignIn.ProfilePicture();
        player.PlayFabToFBIds.Value = GameBackend.PlayerIdsFromFacebookIds(FacebookSignIn.FriendIds());
    }

    public void LogOut() {
        FacebookSignIn.LogOut();
        ProfilePicTex.Value = null;
        IsLoggedToFacebook.Value = false;
    }
}
