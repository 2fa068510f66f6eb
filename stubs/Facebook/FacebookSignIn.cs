// Stand-in for Facebook sign-in: logging in and out, a blank profile picture, and the user's friends' Facebook
// ids (the backend's players marked as friends). No network is reached.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class FacebookSignIn
{
    public static bool IsLoggedIn { get; private set; }

    public static void LogIn() => IsLoggedIn = true;
    public static void LogOut() => IsLoggedIn = false;

    public static Texture2D ProfilePicture() => IsLoggedIn ? new Texture2D(120, 120) : null;

    public static List<string> FriendIds() =>
        IsLoggedIn ? GameBackend.Players.Where(p => p.FacebookFriend).Select(p => p.FacebookId).ToList() : new List<string>();
}
