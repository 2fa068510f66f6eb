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

        /// <summary>
        /// One shared stream gives every subscriber Time.frameCount after each frame ends, where
        /// UniRx's EveryUpdate counts from 0 for each subscription.
        /// </summary>
        public static IObservable<long> EveryUpdate() => frames;
        public static IObservable<long> Timer(TimeSpan dueTime) => Rx.Timer(dueTime, EngineLoop.Clock);
        public static IObservable<long> Interval(TimeSpan period) => Rx.Interval(period, EngineLoop.Clock);
        /// <summary>
        /// Emits Time.frameCount at the given frame end after subscribing, where UniRx's TimerFrame
        /// emits 0.
        /// </summary>
        public static IObservable<long> TimerFrame(int dueTimeFrameCount) => Rx.Take(Rx.Skip(frames, dueTimeFrameCount - 1), 1);
        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime) => Rx.Delay(source, dueTime, EngineLoop.Clock);
        public static IObservable<T> Never<T>() => Rx.Never<T>();
        public static IObservable<T> Return<T>(T value) => Rx.Return(value);
        public static IObservable<T> ToObservable<T>(this IEnumerable<T> source) => Rx.ToObservable(source, System.Reactive.Concurrency.Scheduler.Immediate);

        public static IObservable<TResult> Select<T, TResult>(this IObservable<T> source, Func<T, TResult> selector) => Rx.Select(source, selector);
        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.Where(source, predicate);
        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext) => Rx.Do(source, onNext);
        public static IObservable<T> Skip<T>(this IObservable<T> source, int count) => Rx.Skip(source, count);
        public static IObservable<T> Take<T>(this IObservable<T> source, int count) => Rx.Take(source, count);
        public static IObservable<T> TakeWhile<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.TakeWhile(source, predicate);
        public static IObservable<T> TakeUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other) => Rx.TakeUntil(source, other);
        public static IObservable<T> Distinct<T>(this IObservable<T> source) => Rx.Distinct(source);
        public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source) => Rx.DistinctUntilChanged(source);
        public static IObservable<T> LastOrDefault<T>(this IObservable<T> source) => Rx.Select(Rx.LastOrDefaultAsync(source), x => x);
        public static IObservable<T> Switch<T>(this IObservable<IObservable<T>> sources) => Rx.Switch(sources);
        public static IObservable<T> Merge<T>(params IObservable<T>[] sources) => Rx.Merge(sources);
        public static IObservable<T> Merge<T>(this IObservable<T> first, params IObservable<T>[] others) => Rx.Merge(first, Rx.Merge(others));
        public static IObservable<IList<T>> Buffer<T>(this IObservable<T> source, int count) => Rx.Buffer(source, count);
        public static IObservable<TResult> SelectMany<T, TResult>(this IObservable<T> source, Func<T, IObservable<TResult>> selector) => Rx.SelectMany(source, selector);
        public static IObservable<TResult> Zip<T, TOther, TResult>(this IObservable<T> first, IObservable<TOther> second, Func<T, TOther, TResult> selector) => Rx.Zip(first, second, selector);
        public static IObservable<TResult> WithLatestFrom<T, TOther, TResult>(this IObservable<T> first, IObservable<TOther> second, Func<T, TOther, TResult> selector) => Rx.WithLatestFrom(first, second, selector);
        public static IObservable<TResult> CombineLatest<T, TOther, TResult>(this IObservable<T> first, IObservable<TOther> second, Func<T, TOther, TResult> selector) => Rx.CombineLatest(first, second, selector);
        public static IObservable<TResult> CombineLatest<T1, T2, T3, TResult>(this IObservable<T1> first, IObservable<T2> second, IObservable<T3> third, Func<T1, T2, T3, TResult> selector) => Rx.CombineLatest(first, second, third, selector);
        public static IObservable<Pair<T>> Pairwise<T>(this IObservable<T> source) =>
            Rx.Select(Rx.Where(Rx.Buffer(source, 2, 1), b => b.Count == 2), b => new Pair<T>(b[0], b[1]));
        public static IObservable<T> TakeUntilDestroy<T>(this IObservable<T> source, Component component) =>
            Rx.TakeUntil(source, Rx.Create<Unit>(o => { component.gameObject.disposeOnDestroy.Add(System.Reactive.Disposables.Disposable.Create(() => o.OnNext(Unit.Default))); return () => { }; }));

        public static ReactiveProperty<T> ToReactiveProperty<T>(this IObservable<T> source) => new ReactiveProperty<T>(source);
        public static ReadOnlyReactiveProperty<T> ToReadOnlyReactiveProperty<T>(this IObservable<T> source) => new ReadOnlyReactiveProperty<T>(source);
    }

    public struct Pair<T>
    {
        public T Previous { get; }
        public T Current { get; }
        public Pair(T previous, T current) { Previous = previous; Current = current; }
    }

    public struct Unit
    {
        public static readonly Unit Default = new Unit();
    }
}
