/// <summary>
/// Named steps of the tutorial, by their number in PlayerData.TutorialStep.
/// </summary>
public enum TutorialStep {
    FREETAP_1 = 11
}
