/// <summary>
/// Actions an audio event can request; Play is the only one.
/// </summary>
public enum AUDIOEVENTACTION {
    Play
}
