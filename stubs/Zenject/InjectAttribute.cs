// Stand-in for Zenject (dependency injection container): [Inject] marks the constructor to use and
// the fields, properties and methods the container fills after construction.
using System;

namespace Zenject
{
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public class InjectAttribute : Attribute
    {
    }
}
