// Stand-in for Zenject (dependency injection container): the exception the container throws for a
// missing or ambiguous binding, a circular dependency or a bad binding.
using System;

namespace Zenject
{
    public class ZenjectException : Exception
    {
        public ZenjectException(string message)
            : base(message)
        {
        }
    }
}
