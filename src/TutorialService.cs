using UniRx;
using Zenject;

/// <summary>
/// Tutorial progress, from PlayerData.TutorialStep.
/// </summary>
public class TutorialService {
    /// <summary>
    /// The step at which the initial tutorial is complete.
    /// </summary>
    public const int INITIAL_TUTORIAL_STEPS = 20;

    [Inject] private PlayerData player;

    public ReadOnlyReactiveProperty<bool> InitialTutorialComplete;

    [Inject]
    private void Init() {
        InitialTutorialComplete = player.TutorialStep.Select(step => step >= INITIAL_TUTORIAL_STEPS).ToReadOnlyReactiveProperty();
    }
}
