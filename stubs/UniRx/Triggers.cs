// Stand-in for UniRx.Triggers: OnEnableAsObservable emits each time the component's object becomes active.
using System;
using UnityEngine;

namespace UniRx.Triggers
{
    public static class ObservableTriggerExtensions
    {
        public static IObservable<Unit> OnEnableAsObservable(this Component component) =>
            System.Reactive.Linq.Observable.Create<Unit>(o =>
            {
                Action enabled = () => o.OnNext(Unit.Default);
                component.gameObject.enabled += enabled;
                return () => component.gameObject.enabled -= enabled;
            });
    }
}
