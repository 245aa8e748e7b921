// Part of the stand-in for the Unity engine: Object.Instantiate.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Clones a whole GameObject hierarchy (or a ScriptableObject / other asset): stored fields are
    /// copied, and references to objects inside the hierarchy point to their clones.
    /// </summary>
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation, bool worldStays)
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                return CloneAsset(original);
            }
            var map = new Dictionary<Object, Object>();
            var root = CloneTree(srcGo, map, true);
            Func<Object, Object> remap = o => map.TryGetValue(o, out var m) ? m : o;
            foreach (var pair in map)
            {
                if (pair.Key is Component src && !(src is Transform))
                {
                    Serializer.CopyObject(src, pair.Value, remap, 0);
                    if (src is Behaviour b)
                    {
                        ((Behaviour)pair.Value).enabled = b.enabled;
                    }
                    Serializer.ApplyDefaults(pair.Value, 0);
                }
            }
            var t = root.transform;
            var srcT = srcGo.transform;
            if (!Object.IsNull(parent))
            {
                t.SetParentRaw(parent);
            }
            if (placed)
            {
                t.position = position;
                t.rotation = rotation;
            }
            else if (Object.IsNull(parent) || worldStays)
            {
                t.position = srcT.position;
                t.rotation = srcT.rotation;
            }
            root._activeSelf = srcGo._activeSelf;
            if (root.activeInHierarchy)
            {
                root.Activate();
            }
            return map[original];
        }

        private static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, bool isRoot)
        {
            var go = new GameObject(isRoot ? src.name + "(Clone)" : src.name,
                src.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            go._activeSelf = !isRoot && src._activeSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            go.transform.CopyFrom(src.transform);
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src._components)
            {
                if (!(c is Transform))
                {
                    var copy = (Component)Serializer.Create(c.GetType());
                    go.Attach(copy);
                    map[c] = copy;
                }
            }
            foreach (var child in src.transform._children)
            {
                CloneTree(child.gameObject, map, false).transform.SetParentRaw(go.transform);
            }
            return go;
        }

        private static Object CloneAsset(Object original)
        {
            var copy = (Object)Serializer.Create(original.GetType());
            Serializer.CopyObject(original, copy, o => o, 0);
            copy.name = original.name + "(Clone)";
            Serializer.ApplyDefaults(copy, 0);
            (copy as ScriptableObject)?.Wake();
            return copy;
        }
    }
}
