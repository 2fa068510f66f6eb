// Stand-in for Unity's particle system: particles age and move each frame; those inside the trigger's collider are
// reported to OnParticleTrigger on the system's scripts. Nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ParticleSystemTriggerEventType { Inside }

    public class SphereCollider : Component
    {
        public float radius = 0.5f;
    }

    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position;
            public Vector3 velocity;
            public float remainingLifetime;
        }

        public struct MinMaxCurve
        {
            public float constantMin, constantMax;
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve { constantMin = constant, constantMax = constant };
        }

        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            public MinMaxCurve rateOverTime { get => system.rateOverTime; set => system.rateOverTime = value; }
        }

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public int maxParticles { get => system.maxParticles; set => system.maxParticles = value; }
            public float startLifetime { get => system.startLifetime; set => system.startLifetime = value; }
            public MinMaxCurve startSpeed { get => system.startSpeed; set => system.startSpeed = value; }
        }

        public struct TriggerModule
        {
            readonly ParticleSystem system;
            internal TriggerModule(ParticleSystem system) { this.system = system; }
            /// <summary>
            /// Only a SphereCollider is kept and index is ignored, so any other collider clears the
            /// trigger; Unity accepts any collider at each index.
            /// </summary>
            public void SetCollider(int index, Component collider) => system.triggerCollider = collider as SphereCollider;
        }

        public int maxParticles = 1000;
        public float startLifetime = 5;
        public MinMaxCurve startSpeed = 1, rateOverTime = 0;
        static readonly System.Random random = new System.Random();
        float toEmit;
        SphereCollider triggerCollider;
        readonly List<Particle> particles = new List<Particle>();
        List<int> triggerIndices = new List<int>();

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public TriggerModule trigger => new TriggerModule(this);
        public int particleCount => particles.Count;

        public void Emit(int count)
        {
            for (int i = 0; i < count && particles.Count < maxParticles; i++)
            {
                float speed = startSpeed.constantMin + (float)random.NextDouble() * (startSpeed.constantMax - startSpeed.constantMin);
                // Each particle starts at the system's position and moves along +y; Unity's
                // default cone shape spreads the start directions.
                particles.Add(new Particle { position = transform.position, velocity = new Vector3(0, speed, 0), remainingLifetime = startLifetime });
            }
        }

        public int GetParticles(Particle[] buffer)
        {
            int count = System.Math.Min(buffer.Length, particles.Count);
            particles.CopyTo(0, buffer, 0, count);
            return count;
        }

        public void SetParticles(Particle[] buffer, int size)
        {
            particles.Clear();
            particles.AddRange(buffer.Take(size));
        }

        public int GetTriggerParticles(ParticleSystemTriggerEventType type, List<Particle> inside)
        {
            triggerIndices = Enumerable.Range(0, particles.Count).Where(i => IsInside(particles[i])).ToList();
            inside.Clear();
            inside.AddRange(triggerIndices.Select(i => particles[i]));
            return inside.Count;
        }

        public void SetTriggerParticles(ParticleSystemTriggerEventType type, List<Particle> inside)
        {
            for (int i = 0; i < triggerIndices.Count && i < inside.Count; i++) particles[triggerIndices[i]] = inside[i];
        }

        bool IsInside(Particle p) => triggerCollider && (p.position - triggerCollider.transform.position).magnitude <= triggerCollider.radius;

        internal void Simulate(float deltaTime)
        {
            for (int i = 0; i < particles.Count; i++)
            {
                Particle p = particles[i];
                p.remainingLifetime -= deltaTime;
                p.position = p.position + p.velocity * deltaTime;
                particles[i] = p;
            }
            particles.RemoveAll(p => p.remainingLifetime <= 0);
            toEmit += rateOverTime.constantMax * deltaTime;
            Emit((int)toEmit);
            toEmit -= (int)toEmit;
            if (particles.Any(IsInside))
                foreach (MonoBehaviour b in gameObject.components.OfType<MonoBehaviour>().ToList())
                    EngineLoop.Call(b, "OnParticleTrigger");
        }
    }
}
