/// <summary>
/// The state of one player goal.
/// </summary>
public class PlayerGoalState {
}
