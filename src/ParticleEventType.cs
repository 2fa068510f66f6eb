/// <summary>
/// How a like particle was collected: by touch, or automatically before it expired.
/// </summary>
public enum ParticleEventType {
    COLLECT,
    AUTOCOLLECT
}
