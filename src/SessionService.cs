using System;
using UniRx;
using Zenject;

/// <summary>
/// Starts a new play session each time the app comes to the foreground.
/// </summary>
public class SessionService : IInitializable {
    [Inject] private TimeService timeService;

    /// <summary>
    /// Emits when the app comes to the foreground; by default only at start.
    /// </summary>
    protected IObservable<bool> appComesForeground;

    public IntReactiveProperty Sessions = new IntReactiveProperty(0);
    public long SessionStartTicks;

    [Inject]
    public virtual void Init() {
        appComesForeground = Observable.Return(true);
    }

    public void Initialize() {
        appComesForeground.Subscribe(_ => RefreshSession());
    }

    private void RefreshSession() {
        SessionStartTicks = timeService.NowTicks();
        Sessions.Value++;
    }
}
