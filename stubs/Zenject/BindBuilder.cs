// Stand-in for Zenject (dependency injection container): the fluent binding calls that follow
// Bind/BindInterfacesTo (To, WithId, AsSingle, AsTransient, WithArguments, NonLazy, WhenInjectedInto
// and the From... construction methods). The binding is in the container from Bind on; each call adjusts it.
// Without a scope call a binding is transient.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenject
{
    public class BindBuilder
    {
        internal readonly List<Binding> _bindings;
        internal readonly Provider _provider;

        internal BindBuilder(List<Binding> bindings, Provider provider)
        {
            _bindings = bindings;
            _provider = provider;
        }

        public BindBuilder To<TConcrete>()
        {
            return To(typeof(TConcrete));
        }

        public BindBuilder To(Type concreteType)
        {
            foreach (var binding in _bindings)
            {
                if (!binding.Contract.IsAssignableFrom(concreteType))
                {
                    throw new ZenjectException($"Cannot bind '{binding.Contract.Name}' to '{concreteType.Name}': it does not derive from or implement it");
                }
            }
            _provider.Concrete = concreteType;
            return this;
        }

        public BindBuilder WithId(object id)
        {
            foreach (var binding in _bindings)
            {
                binding.Id = id;
            }
            return this;
        }

        /// <summary>One instance for this binding, built on the first resolve.</summary>
        public BindBuilder AsSingle()
        {
            _provider.Single = true;
            return this;
        }

        /// <summary>A new instance on every resolve.</summary>
        public BindBuilder AsTransient()
        {
            _provider.Single = false;
            return this;
        }

        /// <summary>
        /// Extra values for the constructor (and [Inject] members), each taken by the first parameter
        /// of a type it is assignable to, values of the same type in order. Every value must be used.
        /// </summary>
        public BindBuilder WithArguments(params object[] args)
        {
            foreach (var arg in args)
            {
                if (arg == null)
                {
                    throw new ZenjectException("WithArguments was given null; the argument's type cannot be known");
                }
                _provider.Args.Add(new ExtraArg(arg.GetType(), arg));
            }
            return this;
        }

        /// <summary>Built when the context starts (DiContainer.ResolveRoots), not on a first resolve.</summary>
        public BindBuilder NonLazy()
        {
            foreach (var binding in _bindings)
            {
                binding.NonLazy = true;
            }
            return this;
        }

        public BindBuilder WhenInjectedInto<T>()
        {
            return WhenInjectedInto(typeof(T));
        }

        /// <summary>The binding applies only while an object of that type (or a subtype) is being injected.</summary>
        public BindBuilder WhenInjectedInto(Type targetType)
        {
            foreach (var binding in _bindings)
            {
                binding.WhenInjectedInto = targetType;
            }
            return this;
        }

        /// <summary>AddComponent of the concrete type on that object, then inject the component.</summary>
        public BindBuilder FromNewComponentOn(GameObject gameObject)
        {
            _provider.Kind = ProviderKind.NewComponentOn;
            _provider.GameObject = gameObject;
            return this;
        }

        /// <summary>
        /// Instantiate the prefab, inject every MonoBehaviour in the copy, and give the first component
        /// of the concrete type in it (the object first, then its children depth first).
        /// </summary>
        public BindBuilder FromComponentInNewPrefab(UnityEngine.Object prefab)
        {
            _provider.Kind = ProviderKind.ComponentInNewPrefab;
            _provider.Prefab = prefab is Component component ? component.gameObject : (GameObject) prefab;
            return this;
        }

        /// <summary>As FromComponentInNewPrefab with the prefab from Resources.Load(resourcePath).</summary>
        public BindBuilder FromComponentInNewPrefabResource(string resourcePath)
        {
            _provider.Kind = ProviderKind.ComponentInNewPrefabResource;
            _provider.ResourcePath = resourcePath;
            return this;
        }
    }

    public class BindBuilder<TContract> : BindBuilder
    {
        internal BindBuilder(List<Binding> bindings, Provider provider)
            : base(bindings, provider)
        {
        }

        /// <summary>
        /// The method makes the instance (not injected afterwards); context.ObjectType is the type of
        /// the object that asked for it.
        /// </summary>
        public BindBuilder FromMethod(Func<InjectContext, TContract> method)
        {
            _provider.Kind = ProviderKind.Method;
            _provider.Method = context => method(context);
            return this;
        }

        /// <summary>Always this instance (not injected by the container).</summary>
        public BindBuilder FromInstance(TContract instance)
        {
            _provider.Kind = ProviderKind.Instance;
            _provider.Instance = instance;
            return this;
        }
    }
}
