// Stand-in for UniRx's reactive properties, subject and collections: current value on subscribe, notify on change.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace UniRx
{
    public class Subject<T> : IObserver<T>, IObservable<T>
    {
        readonly System.Reactive.Subjects.Subject<T> inner = new System.Reactive.Subjects.Subject<T>();
        public void OnNext(T value) => inner.OnNext(value);
        public void OnError(Exception error) => inner.OnError(error);
        public void OnCompleted() => inner.OnCompleted();
        public IDisposable Subscribe(IObserver<T> observer) => inner.Subscribe(observer);
    }

    public class ReactiveProperty<T> : IObservable<T>
    {
        readonly System.Reactive.Subjects.Subject<T> changes = new System.Reactive.Subjects.Subject<T>();
        bool hasValue;
        T value;

        public ReactiveProperty() : this(default(T)) { }
        public ReactiveProperty(T initialValue) { value = initialValue; hasValue = true; }
        public ReactiveProperty(IObservable<T> source) { System.ObservableExtensions.Subscribe(source, v => Value = v); }

        public T Value
        {
            get => value;
            set { if (!hasValue || !EqualityComparer<T>.Default.Equals(this.value, value)) SetValueAndForceNotify(value); }
        }

        public void SetValueAndForceNotify(T value)
        {
            this.value = value;
            hasValue = true;
            changes.OnNext(value);
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (hasValue) observer.OnNext(value);
            return changes.Subscribe(observer);
        }
    }

    public class ReadOnlyReactiveProperty<T> : IObservable<T>
    {
        readonly ReactiveProperty<T> inner;
        public ReadOnlyReactiveProperty(IObservable<T> source) { inner = new ReactiveProperty<T>(source); }
        public T Value => inner.Value;
        public IDisposable Subscribe(IObserver<T> observer) => inner.Subscribe(observer);
    }

    public class IntReactiveProperty : ReactiveProperty<int> { public IntReactiveProperty() { } public IntReactiveProperty(int v) : base(v) { } }
    public class LongReactiveProperty : ReactiveProperty<long> { public LongReactiveProperty() { } public LongReactiveProperty(long v) : base(v) { } }
    public class FloatReactiveProperty : ReactiveProperty<float> { public FloatReactiveProperty() { } public FloatReactiveProperty(float v) : base(v) { } }
    public class BoolReactiveProperty : ReactiveProperty<bool> { public BoolReactiveProperty() { } public BoolReactiveProperty(bool v) : base(v) { } }
    public class StringReactiveProperty : ReactiveProperty<string> { public StringReactiveProperty() { } public StringReactiveProperty(string v) : base(v) { } }

    public struct CollectionAddEvent<T>
    {
        public T Value { get; }
        /// <summary>
        /// Carries only the added value; UniRx's CollectionAddEvent also gives its Index.
        /// </summary>
        public CollectionAddEvent(T value) { Value = value; }
    }

    public class ReactiveCollection<T> : Collection<T>
    {
        readonly System.Reactive.Subjects.Subject<CollectionAddEvent<T>> added = new System.Reactive.Subjects.Subject<CollectionAddEvent<T>>();
        /// <summary>
        /// Only insertion notifies: unlike UniRx's ReactiveCollection, removing, replacing, moving
        /// or clearing items sends no event.
        /// </summary>
        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            added.OnNext(new CollectionAddEvent<T>(item));
        }
        public IObservable<CollectionAddEvent<T>> ObserveAdd() => added;
    }
}

namespace UniRx
{
    public struct DictionaryAddEvent<TKey, TValue>
    {
        public TKey Key { get; }
        /// <summary>
        /// Carries only the key; UniRx's DictionaryAddEvent also gives Value.
        /// </summary>
        public DictionaryAddEvent(TKey key) { Key = key; }
    }

    public struct DictionaryReplaceEvent<TKey, TValue>
    {
        public TKey Key { get; }
        /// <summary>
        /// Carries only the key; UniRx's DictionaryReplaceEvent also gives OldValue and NewValue.
        /// </summary>
        public DictionaryReplaceEvent(TKey key) { Key = key; }
    }

    public class ReactiveDictionary<TKey, TValue>
    {
        readonly Dictionary<TKey, TValue> inner = new Dictionary<TKey, TValue>();
        readonly System.Reactive.Subjects.Subject<DictionaryAddEvent<TKey, TValue>> added = new System.Reactive.Subjects.Subject<DictionaryAddEvent<TKey, TValue>>();
        readonly System.Reactive.Subjects.Subject<DictionaryReplaceEvent<TKey, TValue>> replaced = new System.Reactive.Subjects.Subject<DictionaryReplaceEvent<TKey, TValue>>();

        public TValue this[TKey key]
        {
            get => inner[key];
            set
            {
                bool replacing = inner.ContainsKey(key);
                inner[key] = value;
                if (replacing) replaced.OnNext(new DictionaryReplaceEvent<TKey, TValue>(key));
                else added.OnNext(new DictionaryAddEvent<TKey, TValue>(key));
            }
        }

        public bool ContainsKey(TKey key) => inner.ContainsKey(key);
        public IObservable<DictionaryAddEvent<TKey, TValue>> ObserveAdd() => added;
        public IObservable<DictionaryReplaceEvent<TKey, TValue>> ObserveReplace() => replaced;
    }
}
