// Stand-in for Zenject: [Inject] on fields and methods (with Id), bindings, prefab instantiation with injection,
// MonoInstaller, and a SceneContext that installs, injects the scene's MonoBehaviours and initialises in binding order.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Zenject
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Method)]
    public class InjectAttribute : Attribute
    {
        public object Id;
    }

    public interface IInitializable
    {
        void Initialize();
    }

    public class DiContainer
    {
        public class Binding
        {
            internal Type[] contracts;
            internal Type concrete;
            internal object id, instance;

            public Binding WithId(object id) { this.id = id; return this; }
            public Binding FromInstance(object instance) { this.instance = instance; return this; }
            /// <summary>
            /// AsSingle changes nothing here, because every binding keeps its first instance;
            /// without it, Zenject would make a new instance on each resolve.
            /// </summary>
            public Binding AsSingle() => this;
        }

        readonly List<Binding> bindings = new List<Binding>();

        public DiContainer() { Bind<DiContainer>().FromInstance(this); }

        public Binding Bind<T>() => Add(typeof(T), typeof(T));
        public Binding BindInterfacesAndSelfTo<T>() => Add(typeof(T), typeof(T).GetInterfaces().Append(typeof(T)).ToArray());

        Binding Add(Type concrete, params Type[] contracts)
        {
            var b = new Binding { concrete = concrete, contracts = contracts };
            bindings.Add(b);
            return b;
        }

        public T Resolve<T>() => (T)Resolve(typeof(T), null);

        object Resolve(Type type, object id)
        {
            // The first match wins here; Zenject throws when more than one binding matches a
            // single resolve.
            return Instance(bindings.FirstOrDefault(x => x.contracts.Contains(type) && Equals(x.id, id))
                ?? throw new InvalidOperationException("Nothing is bound to " + type.Name + (id == null ? "" : " with id " + id)));
        }

        object Instance(Binding b)
        {
            if (b.instance == null)
            {
                // Only a parameterless constructor is used here; Zenject would fill constructor
                // parameters from the container.
                b.instance = Activator.CreateInstance(b.concrete, true);
                Inject(b.instance);
            }
            return b.instance;
        }

        /// <summary>Fills [Inject] fields, then calls [Inject] methods, base class first.</summary>
        public void Inject(object target)
        {
            var types = new List<Type>();
            for (Type t = target.GetType(); t != null && t != typeof(object); t = t.BaseType) types.Insert(0, t);
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (FieldInfo f in types.SelectMany(t => t.GetFields(flags)))
                if (f.GetCustomAttribute<InjectAttribute>() is InjectAttribute a)
                    f.SetValue(target, Resolve(f.FieldType, a.Id));
            foreach (MethodInfo m in types.SelectMany(t => t.GetMethods(flags)).Where(m => m.IsDefined(typeof(InjectAttribute))).ToList())
            {
                if (m.GetBaseDefinition() != m && m.GetBaseDefinition().IsDefined(typeof(InjectAttribute))) continue;
                m.Invoke(target, m.GetParameters().Select(p => Resolve(p.ParameterType, null)).ToArray());
            }
        }

        public GameObject InstantiatePrefab(GameObject prefab)
        {
            GameObject copy = UnityEngine.Object.Instantiate(prefab);
            foreach (MonoBehaviour b in copy.GetComponentsInChildren<MonoBehaviour>(true)) Inject(b);
            return copy;
        }

        internal void InitializeAll()
        {
            foreach (Binding b in bindings.Where(b => typeof(IInitializable).IsAssignableFrom(b.concrete)).ToList())
                ((IInitializable)Instance(b)).Initialize();
        }
    }

    public abstract class MonoInstaller : MonoBehaviour
    {
        protected DiContainer Container { get; private set; }
        public abstract void InstallBindings();
        internal void InstallInto(DiContainer container) { Container = container; InstallBindings(); }
    }

    public class SceneContext : MonoBehaviour
    {
        public List<MonoInstaller> Installers = new List<MonoInstaller>();
        public DiContainer Container { get; } = new DiContainer();

        /// <summary>Installs, injects every MonoBehaviour of the scene, then initialises in binding order.</summary>
        public void Run()
        {
            foreach (MonoInstaller installer in Installers) installer.InstallInto(Container);
            foreach (MonoBehaviour b in GameObject.all.ToList().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList())
                Container.Inject(b);
            Container.InitializeAll();
        }
    }
}
