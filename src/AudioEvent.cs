/// <summary>
/// A request to the audio controller: what to do with which sound.
/// </summary>
public class AudioEvent {
    public string Name;
    public AUDIOEVENTACTION Action;

    public AudioEvent(string name, AUDIOEVENTACTION action) {
        Name = name;
        Action = action;
    }
}
