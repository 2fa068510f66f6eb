/*
 * Drives the leaderboard panels of a loaded scene through the frame loop and checks what they
 * build: row order and count, rank text and backgrounds, the tier, avatar and flag children, the
 * separator, the refresh cooldown, the friends list that depends on login, and the avatar popup.
 * Each check reopens a panel by turning it off and on and then waiting half a second. The
 * constructor first plays one frame and names the player Me, so the player's own row can be found
 * by its name.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LeaderboardTests : SceneTest
{
    Transform Panel(string name) => scene.Find(name).transform;
    static string Text(Transform row, string name) => row.Find(name).GetComponent<Text>().text;
    /// <summary>
    /// Only direct children named LeaderboardRow count, so the loading marker and the separator
    /// that share the panel are left out.
    /// </summary>
    static Transform[] Rows(Transform panel) => panel.Cast<Transform>().Where(t => t.name == "LeaderboardRow").ToArray();

    void Show(string panel)
    {
        // Turning the panel off first makes the next SetActive(true) a real activation even if it
        // is already open, so the stub calls Awaken and the enabled callbacks; without this, a
        // second Show would not reopen anything.
        scene.Find(panel).SetActive(false);
        scene.Find(panel).SetActive(true);
        Wait(0.5f);
    }

    public LeaderboardTests()
    {
        // One frame gives every live behaviour its Awake and Start before any test touches the
        // player.
        EngineLoop.Tick(1 / 60f);
        player.Avatar.DisplayName.Value = "Me";
    }

    [Fact]
    public void GlobalLeaderboardBuildsStyledRowsWithASeparatorAfterAGap()
    {
        // The panel is activated without waiting, so the loading marker can be seen before the
        // list arrives.
        scene.Find("GlobalLeaderboard").SetActive(true);
        Assert.True(scene.Find("LoadingGlobal").activeSelf);
        Wait(0.5f);
        Assert.False(scene.Find("LoadingGlobal").activeSelf);
        Transform[] rows = Rows(Panel("GlobalLeaderboard"));
        // Thirteen rows; the index check at the end places ten of them between the loading marker
        // and the separator.
        Assert.Equal(13, rows.Length);
        Assert.Equal(new[] { "1.", "LunaLive", "2400000" }, new[] { Text(rows[0], "Rank"), Text(rows[0], "PlayerName"), Text(rows[0], "FollowerAmount") });
        Assert.Equal("FameTier_Legend", rows[0].Find("TierParent").GetChild(0).name);
        Assert.Equal("FemaleAvatar 0", rows[0].Find("AvatarParent").GetChild(0).name);
        Assert.Equal("us", rows[0].Find("CountryFlagParent").GetChild(0).name);
        Assert.False(rows[0].Find("LoadingOverlay").gameObject.activeSelf);
        // The second row gets its own background and the fourth gets the default one.
        Assert.Equal("Bg2nd", rows[1].Find("RankBg").GetComponent<Image>().sprite.name);
        Assert.Equal("BgDefault", rows[3].Find("RankBg").GetComponent<Image>().sprite.name);
        Transform own = rows.Single(r => Text(r, "PlayerName") == "Me");
        Assert.Equal("BgYou", own.Find("RankBg").GetComponent<Image>().sprite.name);
        Assert.Equal("16.", Text(own, "Rank"));
        var children = Panel("GlobalLeaderboard").Cast<Transform>().Select(t => t.name).ToList();
        // For example, with LoadingGlobal at index 0 and Separator at 11, 11 - 0 - 1 = 10, so
        // exactly ten rows lie between the two.
        Assert.Equal(10, children.IndexOf("Separator") - children.IndexOf("LoadingGlobal") - 1);
        Assert.Single(children, "Separator");
    }

    [Fact]
    public void CooldownKeepsTheListUntilTheIntervalPassesThenPooledRowsShowTheNewPlayers()
    {
        Show("GlobalLeaderboard");
        // 3000000 is more than the leader's 2400000, yet the next Show falls inside the refresh
        // interval and must keep the old list.
        player.Followers.Value = 3000000;
        Show("GlobalLeaderboard");
        Assert.Equal("LunaLive", Text(Rows(Panel("GlobalLeaderboard"))[0], "PlayerName"));
        // Waiting out the refresh interval lets the next Show build a new list.
        Wait(scene.Get<GameSettings>().LeaderboardRefreshIntervalSeconds, 1);
        Show("GlobalLeaderboard");
        Transform[] rows = Rows(Panel("GlobalLeaderboard"));
        // With Me now first, the list has only ten rows and no separator.
        Assert.Equal(10, rows.Length);
        Assert.Equal("Me", Text(rows[0], "PlayerName"));
        // The player's own background wins over first place, and the second row keeps Bg2nd.
        Assert.Equal("BgYou", rows[0].Find("RankBg").GetComponent<Image>().sprite.name);
        Assert.Equal("Bg2nd", rows[1].Find("RankBg").GetComponent<Image>().sprite.name);
        Assert.DoesNotContain("Separator", Panel("GlobalLeaderboard").Cast<Transform>().Select(t => t.name));
        // The rows are reused, so each one must lose the children and the Facebook marker of its
        // earlier player: one tier, one avatar and at most one flag.
        foreach (Transform row in rows)
        {
            Assert.Equal(1, row.Find("TierParent").childCount);
            Assert.Equal(1, row.Find("AvatarParent").childCount);
            Assert.True(row.Find("CountryFlagParent").childCount <= 1);
            Assert.False(row.Find("FbImage").gameObject.activeSelf);
        }
    }

    [Fact]
    public void FriendsListNeedsLoginHasNoPodiumAndTakesPicturesUntilLogout()
    {
        // Before login, the friends panel builds no rows.
        Show("FriendsLeaderboard");
        Assert.Empty(Rows(Panel("FriendsLeaderboard")));
        Directory.CreateDirectory(Application.persistentDataPath);
        // A four-byte file in the persistent folder; the length check below shows that the first
        // friend's picture comes from it.
        File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "fb1005.png"), new byte[] { 137, 80, 78, 71 });
        scene.Get<FacebookService>().LogIn();
        Show("FriendsLeaderboard");
        Transform[] rows = Rows(Panel("FriendsLeaderboard"));
        // The player is last among the friends, and the first row has the default background, so
        // this list has no podium styling.
        Assert.Equal(new[] { "Sofia.S", "Yuki", "Noah", "Omar", "Me" }, rows.Select(r => Text(r, "PlayerName")));
        Assert.Equal("BgDefault", rows[0].Find("RankBg").GetComponent<Image>().sprite.name);
        Assert.True(rows[0].Find("FbImage").gameObject.activeSelf);
        // 4 is the length of the bytes written above.
        Assert.Equal(4, rows[0].Find("ProfileImage").GetComponent<Image>().material.GetTexture("_MainTex") is Texture2D t ? t.data.Length : 0);
        Assert.False(rows[1].Find("FbImage").gameObject.activeSelf);
        Assert.True(rows[4].Find("FbImage").gameObject.activeSelf);
        // Renaming updates the player's existing row without reopening the panel.
        player.Avatar.DisplayName.Value = "Renamed";
        Assert.Equal("Renamed", Text(rows[4], "PlayerName"));

        // The global list is opened while logged in, so that logout can be checked on both panels.
        Show("GlobalLeaderboard");

        // Logout clears the friends rows at once and hides the Facebook marker on every global
        // row.
        scene.Get<FacebookService>().LogOut();
        Assert.Empty(Rows(Panel("FriendsLeaderboard")));
        Assert.All(Rows(Panel("GlobalLeaderboard")), r => Assert.False(r.Find("FbImage").gameObject.activeSelf));
        scene.Get<FacebookService>().LogIn();
        Show("FriendsLeaderboard");
        Assert.Equal(5, Rows(Panel("FriendsLeaderboard")).Length);
        player.Avatar.DisplayName.Value = "Again";
        // Exactly two rows: the player's own row in each panel follows the new name after the
        // second login.
        Assert.Equal(2, Rows(Panel("FriendsLeaderboard")).Concat(Rows(Panel("GlobalLeaderboard"))).Count(r => Text(r, "PlayerName") == "Again"));
    }

    [Fact]
    public void TappingAnotherPlayersRowOpensTheirAvatarPopup()
    {
        Show("GlobalLeaderboard");
        Transform[] rows = Rows(Panel("GlobalLeaderboard"));
        // The second row belongs to another player, whom the popup shows as MaxPlays.
        rows[1].Find("ShowAvatarButton").GetComponent<Button>().onClick.Invoke();
        Assert.Equal(Menu.LeaderboardAvatar, scene.Get<UIState>().MenuOpen.Value);
        Assert.Equal("MaxPlays", scene.Find("PopupPlayerName").GetComponent<Text>().text);
        Assert.Equal("MaleAvatar 0", scene.Find("PopupAvatar").transform.GetChild(0).name);
        Transform own = rows.Single(r => Text(r, "PlayerName") == "Me");
        // The button on the player's own row is disabled, so the player cannot open their own
        // popup.
        Assert.False(own.Find("ShowAvatarButton").GetComponent<Button>().interactable);
    }
}
