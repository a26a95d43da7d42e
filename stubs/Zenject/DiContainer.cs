// Stand-in for Zenject (dependency injection container): DiContainer, a small working container.
// Bindings map a contract type (with an optional id and WhenInjectedInto condition) to a way of
// making instances; Resolve builds them with constructor injection, then fills [Inject] fields and
// properties and calls [Inject] methods (base class first). The container is bound to itself.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    public class DiContainer
    {
        private const BindingFlags MemberFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private readonly List<Binding> _bindings = new List<Binding>();

        // What is being built right now, innermost last. A frame is "in body" while the object's own
        // code runs (its constructor, an [Inject] method, a FromMethod callback, Unity's Awake): a
        // resolve from there starts a new chain rather than continuing the dependency chain.
        private readonly List<BuildFrame> _frames = new List<BuildFrame>();

        private class BuildFrame
        {
            public Type Type;
            public bool InBody;
        }

        public DiContainer()
        {
            var self = new Provider(typeof(DiContainer))
            {
                Kind = ProviderKind.Instance,
                Instance = this
            };
            _bindings.Add(new Binding(typeof(DiContainer), self));
        }

        #region binding

        public BindBuilder<TContract> Bind<TContract>()
        {
            var provider = new Provider(typeof(TContract));
            return new BindBuilder<TContract>(AddBindings(new[] { typeof(TContract) }, provider), provider);
        }

        public BindBuilder Bind(Type contractType)
        {
            var provider = new Provider(contractType);
            return new BindBuilder(AddBindings(new[] { contractType }, provider), provider);
        }

        /// <summary>Binds every interface of TConcrete to one provider, so AsSingle shares one instance.</summary>
        public BindBuilder BindInterfacesTo<TConcrete>()
        {
            var provider = new Provider(typeof(TConcrete));
            return new BindBuilder(AddBindings(typeof(TConcrete).GetInterfaces(), provider), provider);
        }

        /// <summary>Binds TFactory as a single instance; its Create builds a new TValue each call.</summary>
        public void BindFactory<TParam1, TValue, TFactory>()
            where TFactory : Factory<TParam1, TValue>
        {
            Bind<TFactory>().AsSingle();
        }

        public void BindFactory<TParam1, TParam2, TValue, TFactory>()
            where TFactory : Factory<TParam1, TParam2, TValue>
        {
            Bind<TFactory>().AsSingle();
        }

        public void BindFactory<TParam1, TParam2, TParam3, TValue, TFactory>()
            where TFactory : Factory<TParam1, TParam2, TParam3, TValue>
        {
            Bind<TFactory>().AsSingle();
        }

        /// <summary>Binds the factory contract (an interface) to one instance of the concrete factory.</summary>
        public void BindFactoryContract<TParam1, TValue, TFactoryContract, TFactoryConcrete>()
            where TFactoryConcrete : Factory<TParam1, TValue>, TFactoryContract
        {
            Bind<TFactoryContract>().To<TFactoryConcrete>().AsSingle();
        }

        /// <summary>Removes the bindings of T that have no id. True if there were any.</summary>
        public bool Unbind<TContract>()
        {
            return _bindings.RemoveAll(b => b.Contract == typeof(TContract) && b.Id == null) > 0;
        }

        /// <summary>Whether Resolve&lt;T&gt;() would find a binding (no id, outside any injection target).</summary>
        public bool HasBinding<TContract>()
        {
            return FindMatches(new InjectContext(this, typeof(TContract), null, null, true)).Count > 0;
        }

        private List<Binding> AddBindings(IEnumerable<Type> contracts, Provider provider)
        {
            var added = new List<Binding>();
            foreach (var contract in contracts)
            {
                var binding = new Binding(contract, provider);
                _bindings.Add(binding);
                added.Add(binding);
            }
            return added;
        }

        #endregion

        #region resolving

        public TContract Resolve<TContract>()
        {
            return (TContract)Resolve(typeof(TContract));
        }

        /// <summary>The one binding's instance; ZenjectException when there is none or more than one.</summary>
        public object Resolve(Type contractType)
        {
            return ResolveContext(new InjectContext(this, contractType, null, null, false), out _);
        }

        /// <summary>The instance bound with that id, or default when there is no such binding.</summary>
        public TContract TryResolveId<TContract>(object id)
        {
            var result = ResolveContext(new InjectContext(this, typeof(TContract), id, null, true), out var found);
            return found ? (TContract)result : default;
        }

        /// <summary>
        /// An instance from every binding of T (no id). The host uses ResolveAll&lt;ITickable&gt;() once
        /// at start-up as Zenject's TickableManager does, then ticks the list every frame.
        /// </summary>
        public List<TContract> ResolveAll<TContract>()
        {
            var context = new InjectContext(this, typeof(TContract), null, null, false);
            var result = new List<TContract>();
            foreach (var binding in FindMatches(context))
            {
                result.Add((TContract)Provide(binding.Provider, context));
            }
            return result;
        }

        /// <summary>Builds what is bound NonLazy, as a context does once its installers have run.</summary>
        public void ResolveRoots()
        {
            foreach (var binding in _bindings.ToArray())
            {
                if (binding.NonLazy)
                {
                    Provide(binding.Provider, new InjectContext(this, binding.Contract, binding.Id, null, false));
                }
            }
        }

        private List<Binding> FindMatches(InjectContext context)
        {
            var result = new List<Binding>();
            foreach (var binding in _bindings)
            {
                if (binding.Contract != context.MemberType || !Equals(binding.Id, context.Identifier))
                {
                    continue;
                }
                if (binding.WhenInjectedInto != null
                    && (context.ObjectType == null || !binding.WhenInjectedInto.IsAssignableFrom(context.ObjectType)))
                {
                    continue;
                }
                result.Add(binding);
            }
            return result;
        }

        private object ResolveContext(InjectContext context, out bool found)
        {
            var matches = FindMatches(context);
            if (matches.Count > 1)
            {
                // A binding whose WhenInjectedInto condition holds wins over unconditional ones.
                var conditional = matches.FindAll(b => b.WhenInjectedInto != null);
                if (conditional.Count == 1)
                {
                    matches = conditional;
                }
            }
            if (matches.Count == 0)
            {
                found = false;
                if (context.Optional)
                {
                    return null;
                }
                throw new ZenjectException($"Unable to resolve '{Describe(context)}'{Target(context)}. Object graph: {DescribeChain(null, true)}");
            }
            if (matches.Count > 1)
            {
                throw new ZenjectException($"Found {matches.Count} bindings for '{Describe(context)}'{Target(context)} where one was expected. Object graph: {DescribeChain(null, true)}");
            }
            found = true;
            return Provide(matches[0].Provider, context);
        }

        private object Provide(Provider provider, InjectContext context)
        {
            if (provider.Kind == ProviderKind.Instance)
            {
                return provider.Instance;
            }
            if (!provider.Single)
            {
                return Create(provider, context, null);
            }
            if (provider.HasSingle)
            {
                return provider.SingleInstance;
            }
            if (provider.Creating)
            {
                throw new ZenjectException($"Circular dependency detected: {DescribeChain(provider.Concrete)}");
            }
            provider.Creating = true;
            var done = false;
            try
            {
                // The instance is kept as soon as its constructor returns, so [Inject] members that
                // lead back to it get this same instance.
                var instance = Create(provider, context, obj =>
                {
                    provider.SingleInstance = obj;
                    provider.HasSingle = true;
                });
                provider.SingleInstance = instance;
                provider.HasSingle = true;
                done = true;
                return instance;
            }
            finally
            {
                provider.Creating = false;
                if (!done)
                {
                    provider.HasSingle = false;
                    provider.SingleInstance = null;
                }
            }
        }

        private object Create(Provider provider, InjectContext context, Action<object> onConstructed)
        {
            switch (provider.Kind)
            {
                case ProviderKind.Method:
                    return RunUserCode(() => provider.Method(context));

                case ProviderKind.NewComponentOn:
                {
                    if (!typeof(Component).IsAssignableFrom(provider.Concrete))
                    {
                        throw new ZenjectException($"FromNewComponentOn needs a component type, '{provider.Concrete.Name}' is not one");
                    }
                    var component = RunUserCode(() => provider.GameObject.AddComponent(provider.Concrete));
                    onConstructed?.Invoke(component);
                    InjectExplicit(component, new List<ExtraArg>(provider.Args));
                    return component;
                }

                case ProviderKind.ComponentInNewPrefab:
                case ProviderKind.ComponentInNewPrefabResource:
                {
                    var prefab = provider.Prefab;
                    if (provider.Kind == ProviderKind.ComponentInNewPrefabResource)
                    {
                        prefab = Resources.Load<GameObject>(provider.ResourcePath);
                        if (prefab == null)
                        {
                            throw new ZenjectException($"No prefab at resource path '{provider.ResourcePath}' for '{provider.Concrete.Name}'");
                        }
                    }
                    var instance = InstantiatePrefabInternal(prefab, DefaultParent);
                    var found = FindComponent(instance, provider.Concrete);
                    if (found == null)
                    {
                        throw new ZenjectException($"The new instance of prefab '{prefab.name}' has no component of type '{provider.Concrete.Name}'");
                    }
                    return found;
                }

                default:
                    return BuildNew(provider.Concrete, new List<ExtraArg>(provider.Args), onConstructed);
            }
        }

        #endregion

        #region instantiating and injecting

        public TConcrete Instantiate<TConcrete>(params object[] extraArgs)
        {
            return (TConcrete)Instantiate(typeof(TConcrete), extraArgs);
        }

        /// <summary>Builds a new object of that type (bound or not), extra args matched by type.</summary>
        public object Instantiate(Type concreteType, params object[] extraArgs)
        {
            return InstantiateExplicit(concreteType, ToArgs(extraArgs));
        }

        /// <summary>
        /// Instantiates the prefab (under parent when given) and injects every MonoBehaviour in the
        /// copy before it becomes active, as Zenject does: the prefab is deactivated for the copy.
        /// </summary>
        /// <summary>
        /// Where objects made from prefab bindings go (the context's object, as a project context
        /// keeps them across scene loads); null for the scene root.
        /// </summary>
        public Transform DefaultParent { get; set; }

        public GameObject InstantiatePrefab(GameObject prefab)
        {
            return InstantiatePrefabInternal(prefab, null);
        }

        public GameObject InstantiatePrefab(GameObject prefab, Transform parent)
        {
            return InstantiatePrefabInternal(prefab, parent);
        }

        /// <summary>Fills the [Inject] fields and properties of an existing object and calls its [Inject] methods.</summary>
        public void Inject(object injectable)
        {
            InjectExplicit(injectable, new List<ExtraArg>());
        }

        internal object InstantiateExplicit(Type concreteType, List<ExtraArg> args)
        {
            return BuildNew(concreteType, args, null);
        }

        private object BuildNew(Type type, List<ExtraArg> args, Action<object> onConstructed)
        {
            if (type.IsAbstract || type.IsInterface)
            {
                throw new ZenjectException($"Cannot instantiate '{type.Name}': it is abstract or an interface; bind it To a concrete type. Object graph: {DescribeChain(type, true)}");
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                throw new ZenjectException($"Cannot instantiate component '{type.Name}' with new; use FromNewComponentOn or a prefab");
            }
            CheckCycle(type);
            var frame = new BuildFrame { Type = type };
            _frames.Add(frame);
            try
            {
                var constructor = ChooseConstructor(type);
                var parameters = constructor.GetParameters();
                var values = new object[parameters.Length];
                for (var i = 0; i < parameters.Length; i++)
                {
                    values[i] = ResolveParameter(parameters[i], type, args);
                }
                frame.InBody = true;
                var obj = constructor.Invoke(BindingFlags.DoNotWrapExceptions, null, values, null);
                frame.InBody = false;
                onConstructed?.Invoke(obj);
                InjectMembers(obj, args, frame);
                CheckAllUsed(type, args);
                return obj;
            }
            finally
            {
                _frames.RemoveAt(_frames.Count - 1);
            }
        }

        private void InjectExplicit(object injectable, List<ExtraArg> args)
        {
            var frame = new BuildFrame { Type = injectable.GetType() };
            _frames.Add(frame);
            try
            {
                InjectMembers(injectable, args, frame);
                CheckAllUsed(injectable.GetType(), args);
            }
            finally
            {
                _frames.RemoveAt(_frames.Count - 1);
            }
        }

        /// <summary>
        /// Fields and properties first (base class first), then the [Inject] methods, base class first.
        /// Private and readonly fields are filled too.
        /// </summary>
        private void InjectMembers(object obj, List<ExtraArg> args, BuildFrame frame)
        {
            var objectType = obj.GetType();
            var hierarchy = new List<Type>();
            for (var t = objectType; t != null && t != typeof(object); t = t.BaseType)
            {
                hierarchy.Insert(0, t);
            }

            foreach (var type in hierarchy)
            {
                foreach (var field in type.GetFields(MemberFlags))
                {
                    if (field.IsDefined(typeof(InjectAttribute), false))
                    {
                        field.SetValue(obj, ResolveMember(field.FieldType, objectType, args));
                    }
                }
                foreach (var property in type.GetProperties(MemberFlags))
                {
                    if (!property.IsDefined(typeof(InjectAttribute), false))
                    {
                        continue;
                    }
                    var setter = property.GetSetMethod(true);
                    if (setter == null)
                    {
                        throw new ZenjectException($"[Inject] property '{type.Name}.{property.Name}' has no setter");
                    }
                    setter.Invoke(obj, BindingFlags.DoNotWrapExceptions, null, new[] { ResolveMember(property.PropertyType, objectType, args) }, null);
                }
            }

            // An [Inject] method overridden further down is called once (virtually), at the base's turn.
            var called = new HashSet<MethodInfo>();
            foreach (var type in hierarchy)
            {
                foreach (var method in type.GetMethods(MemberFlags))
                {
                    if (!method.IsDefined(typeof(InjectAttribute), true) || !called.Add(method.GetBaseDefinition()))
                    {
                        continue;
                    }
                    var parameters = method.GetParameters();
                    var values = new object[parameters.Length];
                    for (var i = 0; i < parameters.Length; i++)
                    {
                        values[i] = ResolveParameter(parameters[i], objectType, args);
                    }
                    frame.InBody = true;
                    try
                    {
                        method.Invoke(obj, BindingFlags.DoNotWrapExceptions, null, values, null);
                    }
                    finally
                    {
                        frame.InBody = false;
                    }
                }
            }
        }

        private object ResolveMember(Type memberType, Type objectType, List<ExtraArg> args)
        {
            if (TryTakeArg(args, memberType, out var value))
            {
                return value;
            }
            return ResolveContext(new InjectContext(this, memberType, null, objectType, false), out _);
        }

        /// <summary>An extra argument first; then a binding; a parameter with a default value is optional.</summary>
        private object ResolveParameter(ParameterInfo parameter, Type objectType, List<ExtraArg> args)
        {
            if (TryTakeArg(args, parameter.ParameterType, out var value))
            {
                return value;
            }
            var context = new InjectContext(this, parameter.ParameterType, null, objectType, parameter.HasDefaultValue);
            var result = ResolveContext(context, out var found);
            return found ? result : parameter.DefaultValue;
        }

        private static bool TryTakeArg(List<ExtraArg> args, Type type, out object value)
        {
            for (var i = 0; i < args.Count; i++)
            {
                if (type.IsAssignableFrom(args[i].Type))
                {
                    value = args[i].Value;
                    args.RemoveAt(i);
                    return true;
                }
            }
            value = null;
            return false;
        }

        private static void CheckAllUsed(Type type, List<ExtraArg> args)
        {
            if (args.Count > 0)
            {
                var names = string.Join(", ", args.Select(a => a.Type.Name));
                throw new ZenjectException($"Passed unnecessary parameters when injecting into type '{type.Name}': {names}");
            }
        }

        private static List<ExtraArg> ToArgs(object[] extraArgs)
        {
            var args = new List<ExtraArg>();
            if (extraArgs == null)
            {
                return args;
            }
            foreach (var arg in extraArgs)
            {
                if (arg == null)
                {
                    throw new ZenjectException("A null extra argument was given; its type cannot be known");
                }
                args.Add(new ExtraArg(arg.GetType(), arg));
            }
            return args;
        }

        /// <summary>
        /// A constructor marked [Inject]; else the only public one; else the one with the fewest
        /// parameters (public ones first), the first declared on a tie.
        /// </summary>
        private static ConstructorInfo ChooseConstructor(Type type)
        {
            var all = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var marked = all.Where(c => c.IsDefined(typeof(InjectAttribute), false)).ToArray();
            if (marked.Length > 1)
            {
                throw new ZenjectException($"Type '{type.Name}' has more than one constructor marked [Inject]");
            }
            if (marked.Length == 1)
            {
                return marked[0];
            }
            var candidates = all.Where(c => c.IsPublic).ToArray();
            if (candidates.Length == 0)
            {
                candidates = all;
            }
            if (candidates.Length == 0)
            {
                throw new ZenjectException($"Type '{type.Name}' has no constructor");
            }
            return candidates.OrderBy(c => c.GetParameters().Length).First();
        }

        /// <summary>
        /// Injects every MonoBehaviour in the copy (children before their parent, as Zenject does),
        /// then activates the copy if the prefab was active.
        /// </summary>
        private GameObject InstantiatePrefabInternal(GameObject prefab, Transform parent)
        {
            if (prefab == null)
            {
                throw new ZenjectException("InstantiatePrefab was given a null prefab");
            }
            var wasActive = prefab.activeSelf;
            var instance = RunUserCode(() =>
            {
                if (wasActive)
                {
                    prefab.SetActive(false);
                }
                try
                {
                    return parent != null ? Object.Instantiate(prefab, parent) : Object.Instantiate(prefab);
                }
                finally
                {
                    if (wasActive)
                    {
                        prefab.SetActive(true);
                    }
                }
            });

            var behaviours = new List<MonoBehaviour>();
            CollectMonoBehaviours(instance, behaviours);
            foreach (var behaviour in behaviours)
            {
                if (behaviour != null)
                {
                    InjectExplicit(behaviour, new List<ExtraArg>());
                }
            }

            if (wasActive)
            {
                RunUserCode(() =>
                {
                    instance.SetActive(true);
                    return instance;
                });
            }
            return instance;
        }

        private static void CollectMonoBehaviours(GameObject gameObject, List<MonoBehaviour> into)
        {
            var transform = gameObject.transform;
            for (var i = 0; i < transform.childCount; i++)
            {
                CollectMonoBehaviours(transform.GetChild(i).gameObject, into);
            }
            into.AddRange(gameObject.GetComponents<MonoBehaviour>());
        }

        /// <summary>The object's own component first, then its children depth first, inactive ones included.</summary>
        private static Component FindComponent(GameObject gameObject, Type type)
        {
            var own = gameObject.GetComponent(type);
            if (own != null)
            {
                return own;
            }
            var transform = gameObject.transform;
            for (var i = 0; i < transform.childCount; i++)
            {
                var found = FindComponent(transform.GetChild(i).gameObject, type);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        #endregion

        #region cycles and messages

        private T RunUserCode<T>(Func<T> code)
        {
            _frames.Add(new BuildFrame { InBody = true });
            try
            {
                return code();
            }
            finally
            {
                _frames.RemoveAt(_frames.Count - 1);
            }
        }

        /// <summary>
        /// Building a type again while an instance of it is still waiting for its dependencies (no
        /// object code in between) can never finish.
        /// </summary>
        private void CheckCycle(Type type)
        {
            for (var i = _frames.Count - 1; i >= 0 && !_frames[i].InBody; i--)
            {
                if (_frames[i].Type == type)
                {
                    throw new ZenjectException($"Circular dependency detected: {DescribeChain(type)}");
                }
            }
        }

        /// <summary>
        /// The current dependency chain ("A -> B -> C"), then last if given. Only the part since the
        /// last object code ran, unless full.
        /// </summary>
        private string DescribeChain(Type last, bool full = false)
        {
            var names = new List<string>();
            for (var i = _frames.Count - 1; i >= 0 && (full || !_frames[i].InBody); i--)
            {
                if (_frames[i].Type != null)
                {
                    names.Insert(0, _frames[i].Type.Name);
                }
            }
            if (last != null)
            {
                names.Add(last.Name);
            }
            return names.Count == 0 ? "(root)" : string.Join(" -> ", names);
        }

        private static string Describe(InjectContext context)
        {
            return context.Identifier == null ? context.MemberType.Name : $"{context.MemberType.Name}' with id '{context.Identifier}";
        }

        private static string Target(InjectContext context)
        {
            return context.ObjectType == null ? "" : $" while building '{context.ObjectType.Name}'";
        }

        #endregion
    }
}
