/*
 * Turns the application-pause signal into running and paused transitions, dropping repeats so two
 * pauses in a row give one PAUSED event.
 */
using System;
using UniRx;

/// <summary>
/// Reports the application's pause and resume.
/// </summary>
public class ApplicationStateService {
    public IObservable<ApplicationStateTransition> StateTransition =
        MainThreadDispatcher.OnApplicationPauseAsObservable()
            .Select(paused => paused ? ApplicationStateTransition.State.PAUSED : ApplicationStateTransition.State.RUNNING)
            .DistinctUntilChanged()
            .Select(state => new ApplicationStateTransition(state));
}
