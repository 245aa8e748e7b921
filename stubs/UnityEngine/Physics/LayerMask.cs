// Stand-in for UnityEngine.LayerMask (Unity engine): a layer bit mask and the fixed layer name table.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Layer names are Unity's built-in ones; other layers have no name.</summary>
    public struct LayerMask
    {
        public int value { get; set; }

        public static implicit operator int(LayerMask mask) => mask.value;
    }
}
