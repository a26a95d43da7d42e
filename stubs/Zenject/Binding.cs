// Stand-in for Zenject (dependency injection container): the container's internal records. A
// Binding maps a contract type (plus optional id and WhenInjectedInto condition) to a Provider;
// a Provider says how instances are made and, for AsSingle, keeps the one instance. The bindings
// made by one BindInterfacesTo share one Provider.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenject
{
    internal enum ProviderKind
    {
        New,
        Method,
        Instance,
        NewComponentOn,
        ComponentInNewPrefab,
        ComponentInNewPrefabResource
    }

    internal class Provider
    {
        public Type Concrete;
        public ProviderKind Kind = ProviderKind.New;
        public bool Single;
        public readonly List<ExtraArg> Args = new List<ExtraArg>();
        public Func<InjectContext, object> Method;
        public object Instance;
        public GameObject GameObject;
        public GameObject Prefab;
        public string ResourcePath;

        // AsSingle state: HasSingle once built; Creating while the constructor chain runs.
        public bool HasSingle;
        public object SingleInstance;
        public bool Creating;

        public Provider(Type concrete)
        {
            Concrete = concrete;
        }
    }

    internal class Binding
    {
        public readonly Type Contract;
        public readonly Provider Provider;
        public object Id;
        public Type WhenInjectedInto;
        public bool NonLazy;

        public Binding(Type contract, Provider provider)
        {
            Contract = contract;
            Provider = provider;
        }
    }

    /// <summary>
    /// An extra argument with the type it is matched by (a factory parameter keeps its declared type,
    /// so a null value still matches).
    /// </summary>
    internal class ExtraArg
    {
        public readonly Type Type;
        public readonly object Value;

        public ExtraArg(Type type, object value)
        {
            Type = type;
            Value = value;
        }
    }
}
