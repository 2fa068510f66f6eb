using System.Collections.Generic;
using System.Linq;
using Zenject;

/// <summary>
/// Other players' public profiles, from the backend.
/// </summary>
public class SocialPlatformService {
    [Inject] private FollowersLeaderboardService leaderboardService;
    [Inject] private PlayerData player;

    private Dictionary<string, PublicPlayerData> availablePlayers;
    private int bossesGiven;

    public Dictionary<string, PublicPlayerData> AvailablePlayers {
        get {
            if (availablePlayers == null) {
                availablePlayers = GameBackend.Players.Where(p => p.Id != player.playerId).ToDictionary(p => p.Id, p => new PublicPlayerData {
                    playerId = p.Id,
                    avatar = new Avatar {
                        DisplayName = new UniRx.StringReactiveProperty(p.Name),
                        gender = p.Gender == "FEMALE" ? Avatar.Gender.FEMALE : Avatar.Gender.MALE,
                        CountryCode = p.Country
                    },
                    leaderboardTier = leaderboardService.GetLeaderboardTier(p.Followers).Id
                });
            }
            return availablePlayers;
        }
    }

    /// <summary>
    /// Players ranked by tier are split into five bands, one a difficulty, weakest first; each call
    /// gives the next player of the band.
    /// </summary>
    public PublicPlayerData GetNextBossByDifficulty(BossDifficulty difficulty) {
        var ranked = AvailablePlayers.Values.OrderBy(p => p.leaderboardTier).ThenBy(p => p.playerId).ToList();
        int bands = System.Enum.GetValues(typeof(BossDifficulty)).Length;
        int from = (int)difficulty * ranked.Count / bands;
        int size = System.Math.Max(1, ((int)difficulty + 1) * ranked.Count / bands - from);
        return ranked[from + bossesGiven++ % size];
    }
}
