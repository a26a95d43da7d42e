// Stand-in for JetBrains.Annotations: [UsedImplicitly] marks members used by reflection. Some files use
// it without importing JetBrains.Annotations, so it lives in the global namespace.
using System;

[AttributeUsage(AttributeTargets.All)]
public sealed class UsedImplicitlyAttribute : Attribute
{
}
