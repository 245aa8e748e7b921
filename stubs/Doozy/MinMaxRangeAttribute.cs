// Stand-in for Doozy.Engine.Attributes.MinMaxRangeAttribute (Doozy UI): inspector range marker.
using System;

namespace Doozy.Engine.Attributes
{
    /// <summary>Marks a field's range for the inspector; no effect here.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class MinMaxRangeAttribute : Attribute
    {
        public MinMaxRangeAttribute(float min, float max)
        {
        }
    }
}
