/*
 * Makes the session's foreground signal emit true once at start and again each time the
 * application state reports resuming.
 */
using UniRx;
using Zenject;

public class OnlineOnlySessionService : SessionService
{
    [Inject]
    private ApplicationStateService applicationStateService;

    [Inject]
    public override void Init()
    {
        base.Init();

        appComesForeground = Observable.Merge
        (
            applicationStateService.StateTransition.Where(t => t.IsResuming()).Select(_ => true),
            Observable.Return(true)
        );
    }
}
