/// <summary>
/// A Facebook friend known to the profile.
/// </summary>
public class FBPlayer {
}
