// Stand-in for Unity's player loop: the one stand-in-only API. Tick plays one frame, Pause plays the application losing or regaining focus.
using System;
using System.Linq;
using System.Reflection;
using System.Reactive.Concurrency;

namespace UnityEngine
{
    public static class EngineLoop
    {
        /// <summary>The frame clock that UniRx's timers run on.</summary>
        public static readonly HistoricalScheduler Clock = new HistoricalScheduler(DateTimeOffset.UnixEpoch);
        internal static event Action FrameEnded;
        internal static event Action<bool> Paused;

        /// <summary>Plays one frame; taps are the touches that begin in it.</summary>
        public static void Tick(float deltaTime, int taps = 0)
        {
            Input.touchCount = taps;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;
            var behaviours = Live().ToList();
            // A behaviour created since the last frame gets Awake only here; Unity calls Awake
            // inside AddComponent when the object is active.
            foreach (MonoBehaviour b in behaviours.Where(b => !b.awoken))
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            foreach (MonoBehaviour b in behaviours.Where(b => !b.started))
            {
                b.started = true;
                Call(b, "Start");
            }
            foreach (MonoBehaviour b in behaviours.Where(b => b && b.started))
                Call(b, "Update");
            foreach (ParticleSystem ps in GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<ParticleSystem>()).ToList())
                ps.Simulate(deltaTime);
            FrameEnded?.Invoke();
            Clock.AdvanceTo(DateTimeOffset.UnixEpoch.AddSeconds(Time.time));
        }

        /// <summary>Calls Awake once on each active MonoBehaviour of the object.</summary>
        internal static void Awaken(GameObject g)
        {
            if (!g.activeInHierarchy) return;
            foreach (MonoBehaviour b in g.GetComponentsInChildren<MonoBehaviour>().Where(b => !b.awoken && b.gameObject.activeInHierarchy))
            {
                b.awoken = true;
                Call(b, "Awake");
            }
        }

        public static void Pause(bool paused) => Paused?.Invoke(paused);

        static System.Collections.Generic.IEnumerable<MonoBehaviour> Live() =>
            GameObject.all.ToList().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>().Where(b => b.enabled).ToList());

        internal static void Call(MonoBehaviour b, string message)
        {
            for (Type t = b.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null) { m.Invoke(b, null); return; }
            }
        }
    }
}
