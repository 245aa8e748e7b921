// Stand-in for Unity.Collections.ReadOnlyAttribute (Unity Collections): marker, no effect.
using System;

namespace Unity.Collections
{
    /// <summary>Marker attribute; no effect here.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ReadOnlyAttribute : Attribute
    {
    }
}
