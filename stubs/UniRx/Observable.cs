// Stand-in for UniRx's Observable: factories and operators handed on to System.Reactive; time-based ones run on the engine's frame clock.
using System;
using System.Collections.Generic;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class Observable
    {
        static readonly System.Reactive.Subjects.Subject<long> frames = new System.Reactive.Subjects.Subject<long>();
        static Observable() { EngineLoop.FrameEnded += () => frames.OnNext(Time.frameCount); }

        public static IObservable<long> EveryUpdate() => frames;

        public static IObservable<TResult> Select<T, TResult>(this IObservable<T> source, Func<T, TResult> selector) => Rx.Select(source, selector);
        public static IObservable<T> TakeWhile<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.TakeWhile(source, predicate);
    }
}
