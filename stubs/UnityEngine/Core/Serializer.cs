// Part of the stand-in for the Unity engine: Unity's serialization rules (defaults and copies).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Unity's field rules: instance fields that are public or [SerializeField], not readonly and
    /// not [NonSerialized], of a type Unity can store. Used to fill defaults on creation and to copy
    /// objects on Instantiate.
    /// </summary>
    internal static class Serializer
    {
        private const int MaxDepth = 7;
        private static readonly Dictionary<Type, FieldInfo[]> FieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static FieldInfo[] Fields(Type type)
        {
            if (FieldCache.TryGetValue(type, out var fields))
            {
                return fields;
            }
            var list = new List<FieldInfo>();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(flags))
                {
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
                        && IsStorable(f.FieldType))
                    {
                        list.Add(f);
                    }
                }
            }
            fields = list.ToArray();
            FieldCache[type] = fields;
            return fields;
        }

        private static bool IsStorable(Type t)
        {
            // Any struct passes, including ones without [Serializable]; Unity stores only custom
            // structs marked [Serializable] and its own built-in types.
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                // Jagged arrays such as int[][] and nested lists such as List<List<int>> pass here
                // through recursion, although Unity does not serialize nested containers.
                return t.GetArrayRank() == 1 && IsStorable(t.GetElementType());
            }
            if (IsList(t))
            {
                return IsStorable(t.GetGenericArguments()[0]);
            }
            return IsSerializableClass(t);
        }

        private static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        /// <summary>A [Serializable] plain class Unity stores by value (not a System collection or delegate).</summary>
        internal static bool IsSerializableClass(Type t) =>
            t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.ContainsGenericParameters
            && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
            && !(t.Namespace ?? "").StartsWith("System", StringComparison.Ordinal);

        /// <summary>A new instance, through the parameterless constructor when there is one.</summary>
        internal static object Create(Type t)
        {
            var obj = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : RuntimeHelpers.GetUninitializedObject(t);
            if (obj is Object o && o.GetInstanceID() == 0)
            {
                o.InitObject();
            }
            return obj;
        }

        /// <summary>Null strings, lists, arrays, UnityEvents and serializable classes get empty values.</summary>
        internal static void ApplyDefaults(object target, int depth)
        {
            foreach (var f in Fields(target.GetType()))
            {
                var value = f.GetValue(target);
                var t = f.FieldType;
                if (value == null)
                {
                    if (t == typeof(string))
                    {
                        f.SetValue(target, "");
                    }
                    else if (t.IsArray)
                    {
                        f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                    }
                    else if (IsList(t))
                    {
                        f.SetValue(target, Create(t));
                    }
                    else if (IsSerializableClass(t) && depth < MaxDepth)
                    {
                        value = Create(t);
                        ApplyDefaults(value, depth + 1);
                        f.SetValue(target, value);
                    }
                }
                else if (depth < MaxDepth && !(value is IList) && IsSerializableClass(value.GetType()))
                {
                    ApplyDefaults(value, depth + 1);
                }
            }
        }

        /// <summary>Copies the stored fields, with the serialization callbacks Unity runs around it.</summary>
        internal static void CopyObject(object src, object dst, Func<Object, Object> remap, int depth)
        {
            (src as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            foreach (var f in Fields(src.GetType()))
            {
                f.SetValue(dst, Copy(f.GetValue(src), remap, depth));
            }
            (dst as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }

        /// <summary>A copy of a stored value: objects remapped, collections and plain classes deep-copied.</summary>
        private static object Copy(object value, Func<Object, Object> remap, int depth)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return remap(o);
                case string _:
                    return value;
                case Array array:
                    var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (var i = 0; i < array.Length; i++)
                    {
                        copy.SetValue(Copy(array.GetValue(i), remap, depth), i);
                    }
                    return copy;
            }
            var t = value.GetType();
            // Boxed structs come back as they are, so lists, arrays and Object references inside
            // them are shared with the source instead of being deep-copied and remapped as Unity's
            // Instantiate does.
            if (t.IsValueType)
            {
                return value;
            }
            if (IsList(t))
            {
                var list = (IList)Create(t);
                foreach (var item in (IList)value)
                {
                    list.Add(Copy(item, remap, depth));
                }
                return list;
            }
            if (IsSerializableClass(t) && depth < MaxDepth)
            {
                var dst = Create(t);
                CopyObject(value, dst, remap, depth + 1);
                return dst;
            }
            return null;
        }
    }
}
