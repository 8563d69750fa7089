// Stand-in for Zenject, the dependency-injection container: the [Inject] attribute and a small
// container whose bindings (FromInstance; To<T>, a new T per resolve unless AsSingle) fill the
// [Inject] fields, properties and methods of an object, private ones and those of its base classes
// too, as the host's scene context does. A container resolves DiContainer as itself.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Zenject
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class InjectAttribute : Attribute { }

    public class DiContainer
    {
        private readonly Dictionary<Type, Func<object>> _bindings = new Dictionary<Type, Func<object>>();

        public DiContainer() { _bindings[typeof(DiContainer)] = () => this; }

        public ConcreteBinder<TContract> Bind<TContract>() => new ConcreteBinder<TContract>(this);

        internal void AddBinding(Type contract, Func<object> provider) => _bindings[contract] = provider;

        public T Resolve<T>() => (T)Resolve(typeof(T));

        public object Resolve(Type contract)
        {
            if (!_bindings.TryGetValue(contract, out Func<object> provider))
                throw new InvalidOperationException("Unable to resolve type " + contract.FullName);
            return provider();
        }

        /// <summary>Fills the object's [Inject] fields and properties, then calls its [Inject] methods.</summary>
        public void Inject(object target)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(all).Where(IsInject)) f.SetValue(target, Resolve(f.FieldType));
                foreach (PropertyInfo p in t.GetProperties(all).Where(IsInject)) p.SetValue(target, Resolve(p.PropertyType));
            }
            for (Type t = target.GetType(); t != null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(all).Where(IsInject))
                    m.Invoke(target, m.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
        }

        private static bool IsInject(MemberInfo member) => member.IsDefined(typeof(InjectAttribute), false);
    }

    public class ConcreteBinder<TContract>
    {
        private readonly DiContainer _container;

        internal ConcreteBinder(DiContainer container) { _container = container; }

        public void FromInstance(TContract instance) => _container.AddBinding(typeof(TContract), () => instance);

        /// <summary>A new TConcrete, injected, each time the contract is resolved; after AsSingle, the first one.</summary>
        public ScopeBinder To<TConcrete>() where TConcrete : TContract, new()
        {
            var scope = new ScopeBinder();
            object single = null;
            _container.AddBinding(typeof(TContract), () =>
            {
                if (scope.Single && single != null) return single;
                object instance = new TConcrete();
                _container.Inject(instance);
                return scope.Single ? single = instance : instance;
            });
            return scope;
        }
    }

    public class ScopeBinder
    {
        internal bool Single { get; private set; }

        public void AsSingle() => Single = true;
    }
}
