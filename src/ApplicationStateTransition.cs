/// <summary>
/// The application going to the background or coming back.
/// </summary>
public class ApplicationStateTransition {
    public enum State { RUNNING, PAUSED }

    public State newState;

    public ApplicationStateTransition(State newState) {
        this.newState = newState;
    }

    public bool IsResuming() {
        return newState == State.RUNNING;
    }
}
