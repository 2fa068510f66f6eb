/// <summary>
/// The state of one ad boost slot.
/// </summary>
public class SlotState {
}
