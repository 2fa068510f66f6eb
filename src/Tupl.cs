/// <summary>
/// The friends' id map and the player's profile picture, carried together.
/// </summary>
public class Tupl<TIds, TProfileTex> {
    public TIds Ids;
    public TProfileTex ProfileTex;

    public Tupl(TIds ids, TProfileTex profileTex) {
        Ids = ids;
        ProfileTex = profileTex;
    }
}
