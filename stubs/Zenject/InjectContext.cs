// Stand-in for Zenject (dependency injection container): InjectContext, the description of one
// dependency being resolved, passed to FromMethod callbacks.
using System;

namespace Zenject
{
    public class InjectContext
    {
        /// <summary>The container doing the resolve.</summary>
        public DiContainer Container { get; }

        /// <summary>The type asked for (the field, parameter or Resolve type).</summary>
        public Type MemberType { get; }

        /// <summary>The type of the object whose dependency this is; null for a direct Resolve.</summary>
        public Type ObjectType { get; }

        internal readonly object Identifier;
        internal readonly bool Optional;

        internal InjectContext(DiContainer container, Type memberType, object identifier, Type objectType, bool optional)
        {
            Container = container;
            MemberType = memberType;
            Identifier = identifier;
            ObjectType = objectType;
            Optional = optional;
        }
    }
}
