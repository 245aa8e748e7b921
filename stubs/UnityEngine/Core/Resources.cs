// Stand-in for UnityEngine.Resources (Unity engine): asset loading gives blank placeholders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Load gives a blank object of the asked type named after the path (the same one per path).</summary>
    public static class Resources
    {
        private static readonly Dictionary<(string, Type), Object> Loaded = new Dictionary<(string, Type), Object>();

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type type)
        {
            if (!Loaded.TryGetValue((path, type), out var obj) || Object.IsNull(obj))
            {
                obj = typeof(ScriptableObject).IsAssignableFrom(type)
                    ? ScriptableObject.CreateInstance(type)
                    : (Object)Serializer.Create(type);
                obj.name = path;
                Loaded[(path, type)] = obj;
            }
            return obj;
        }

        /// <summary>Every live object of T, inactive ones included.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            var list = new List<T>();
            foreach (var o in Object.Live.Values)
            {
                if (o is T t)
                {
                    list.Add(t);
                }
            }
            return list.ToArray();
        }

        internal static void Clear() => Loaded.Clear();
    }
}
