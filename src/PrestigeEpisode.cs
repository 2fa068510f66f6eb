/// <summary>
/// One prestige in the player's history.
/// </summary>
public class PrestigeEpisode {
}
