// Stand-in for UniRx's MainThreadDispatcher: the application's pause and resume, from EngineLoop.Pause.
using System;
using UnityEngine;

namespace UniRx
{
    public static class MainThreadDispatcher
    {
        static readonly System.Reactive.Subjects.Subject<bool> paused = new System.Reactive.Subjects.Subject<bool>();
        static MainThreadDispatcher() { EngineLoop.Paused += paused.OnNext; }
        public static IObservable<bool> OnApplicationPauseAsObservable() => paused;
    }
}
