/// <summary>
/// The state of one agent.
/// </summary>
public class AgentState {
}
