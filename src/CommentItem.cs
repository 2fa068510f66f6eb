using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A viewer comment shown over the stream.
/// </summary>
public class CommentItem : MonoBehaviour {
    [SerializeField] Text CommentText;

    public void SetupComment(string comment) {
        CommentText.text = comment;
    }
}
