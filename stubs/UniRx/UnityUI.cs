// Stand-in for UniRx's UnityUIComponentExtensions and UnityEngine.Object extensions: text binding and button clicks.
using System;
using UnityEngine.UI;

namespace UniRx
{
    public static class UnityUIComponentExtensions
    {
        public static IDisposable SubscribeToText(this IObservable<string> source, Text text) =>
            System.ObservableExtensions.Subscribe(source, s => text.text = s);
        public static IObservable<Unit> OnClickAsObservable(this Button button) =>
            System.Reactive.Linq.Observable.Create<Unit>(o => { Action click = () => o.OnNext(Unit.Default); button.onClick.AddListener(click); return () => button.onClick.RemoveListener(click); });
    }
}
