using UniRx;

/// <summary>
/// Plays the game's sounds. Played carries each sound to the audio device, which lies outside this part.
/// </summary>
public class AudioController {
    public static readonly AudioController Instance = new AudioController();

    public Subject<AudioEvent> Played = new Subject<AudioEvent>();

    public void QueueEvent(AudioEvent audioEvent) {
        if (audioEvent.Action == AUDIOEVENTACTION.Play) {
            Played.OnNext(audioEvent);
        }
    }
}
