// Stand-in for the game's backend server: other players (names, avatars, follower counts, Facebook ids) from
// players.tsv beside it. It ranks the submitted player among them by followers, for real.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

public static class GameBackend
{
    public class Player
    {
        public string Id, Name, Gender, Country, FacebookId;
        public int Followers;
        public bool FacebookFriend;
    }

    public static readonly List<Player> Players = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Backend", "players.tsv"))
        .Skip(1).Select(line => line.Split('\t'))
        .Select(c => new Player { Id = c[0], Name = c[1], Gender = c[2], Country = c[3], Followers = int.Parse(c[4]), FacebookId = c[5], FacebookFriend = c[6] == "1" })
        .ToList();

    static string clientPlayerId;

    /// <summary>Stores the player's own name and follower count, as a statistics update does. It serves
    /// one client: a new player id takes the place of the one before.</summary>
    public static void SubmitPlayer(string id, string name, int followers)
    {
        Players.RemoveAll(p => p.Id == id || p.Id == clientPlayerId);
        clientPlayerId = id;
        Players.Add(new Player { Id = id, Name = name, Followers = followers });
    }

    /// <summary>Everyone ranked by followers, most first, with zero-based positions.</summary>
    static List<(Player player, int position)> Ranked(IEnumerable<Player> players) =>
        players.OrderByDescending(p => p.Followers).ThenBy(p => p.Id).Select((p, i) => (p, i)).ToList();

    /// <summary>The top entries, then those around the player when the player is below them.</summary>
    public static List<(Player player, int position)> Leaderboard(string playerId, int top, int around)
    {
        var ranked = Ranked(Players);
        int own = ranked.FindIndex(r => r.player.Id == playerId);
        return ranked.Where((r, i) => i < top || Math.Abs(i - own) <= around).ToList();
    }

    /// <summary>The player and the players with those ids, ranked among themselves.</summary>
    public static List<(Player player, int position)> FriendLeaderboard(string playerId, ICollection<string> friendIds, int max) =>
        Ranked(Players.Where(p => p.Id == playerId || friendIds.Contains(p.Id))).Take(max).ToList();

    /// <summary>The game's player ids for those Facebook ids, as id to Facebook id.</summary>
    public static Dictionary<string, string> PlayerIdsFromFacebookIds(IEnumerable<string> facebookIds) =>
        Players.Where(p => facebookIds.Contains(p.FacebookId)).ToDictionary(p => p.Id, p => p.FacebookId);
}
