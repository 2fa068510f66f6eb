using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A regular level on the timeline, marked while the player is on it.
/// </summary>
public class LevelItem : MonoBehaviour, LevelObject {
    [SerializeField] Text LevelText;
    [SerializeField] GameObject CurrentMarker;

    LevelData level;

    public LevelData GetLevel() => level;

    public void SetupLevelItem(LevelData ld, PlayerData player, UIState uiState, LocalizationService loc) {
        level = ld;
        LevelText.text = loc.Text("Timeline.Level", ld.Level);
        player.Level.LevelNumber
            .Select(l => l == ld.Level)
            .SubscribeToActive(CurrentMarker)
            .AddTo(this);
    }
}
