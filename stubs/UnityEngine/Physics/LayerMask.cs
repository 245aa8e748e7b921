// Stand-in for UnityEngine.LayerMask (Unity engine): a layer bit mask and the fixed layer name table.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Layer names are Unity's built-in ones; other layers have no name.</summary>
    public struct LayerMask
    {
        private static readonly Dictionary<int, string> Names = new Dictionary<int, string>
        {
            { 0, "Default" }, { 1, "TransparentFX" }, { 2, "Ignore Raycast" }, { 4, "Water" }, { 5, "UI" }
        };

        public int value { get; set; }

        public static implicit operator int(LayerMask mask) => mask.value;

        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        public static string LayerToName(int layer) => Names.TryGetValue(layer, out string name) ? name : "";

        public static int NameToLayer(string layerName)
        {
            foreach (var pair in Names)
            {
                if (pair.Value == layerName)
                {
                    return pair.Key;
                }
            }
            return -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer >= 0)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }
}
