// Stand-in for Zenject (dependency injection container): the Factory<...> base classes. Create
// builds a new TValue through the container, the parameters being handed to it as extra arguments
// (matched by their declared type, same types in order); the rest of TValue's dependencies come
// from the bindings.
using System.Collections.Generic;

namespace Zenject
{
    public class Factory<TParam1, TValue>
    {
        [Inject]
        private DiContainer _container;

        public TValue Create(TParam1 param1)
        {
            var args = new List<ExtraArg>
            {
                new ExtraArg(typeof(TParam1), param1)
            };
            return (TValue)_container.InstantiateExplicit(typeof(TValue), args);
        }
    }

    public class Factory<TParam1, TParam2, TValue>
    {
        [Inject]
        private DiContainer _container;

        public TValue Create(TParam1 param1, TParam2 param2)
        {
            var args = new List<ExtraArg>
            {
                new ExtraArg(typeof(TParam1), param1),
                new ExtraArg(typeof(TParam2), param2)
            };
            return (TValue)_container.InstantiateExplicit(typeof(TValue), args);
        }
    }

    public class Factory<TParam1, TParam2, TParam3, TValue>
    {
        [Inject]
        private DiContainer _container;

        public TValue Create(TParam1 param1, TParam2 param2, TParam3 param3)
        {
            var args = new List<ExtraArg>
            {
                new ExtraArg(typeof(TParam1), param1),
                new ExtraArg(typeof(TParam2), param2),
                new ExtraArg(typeof(TParam3), param3)
            };
            return (TValue)_container.InstantiateExplicit(typeof(TValue), args);
        }
    }
}
