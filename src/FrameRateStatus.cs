/// <summary>
/// Whether the last measured second ran under the low frame rate.
/// </summary>
public enum FrameRateStatus {
    NORMAL,
    LOW
}
