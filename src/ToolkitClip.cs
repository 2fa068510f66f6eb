using UnityEngine;

/// <summary>
/// A sound clip placed in the scene, played through the audio controller.
/// </summary>
public class ToolkitClip : MonoBehaviour {
    public string clipName;

    public void Play() {
        AudioController.Instance.QueueEvent(new AudioEvent(clipName, AUDIOEVENTACTION.Play));
    }
}
