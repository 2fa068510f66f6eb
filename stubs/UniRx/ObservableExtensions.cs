// Stand-in for UniRx's ObservableExtensions (Subscribe). It sits in the global namespace so that it, and not
// System.Reactive's System.ObservableExtensions, answers files that import both System and UniRx, as in Unity.
using System;

public static class ObservableExtensions
{
    public static IDisposable Subscribe<T>(this IObservable<T> source) => System.ObservableExtensions.Subscribe(source);
    public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) => System.ObservableExtensions.Subscribe(source, onNext);
    public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted) => System.ObservableExtensions.Subscribe(source, onNext, onCompleted);
}
