// Stand-in for UniRx's AddTo: a subscription ends when its object is destroyed.
using System;
using UnityEngine;

namespace UniRx
{
    public static class DisposableExtensions
    {
        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable => disposable.AddTo(component.gameObject);

        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            gameObject.disposeOnDestroy.Add(disposable);
            return disposable;
        }
    }
}
