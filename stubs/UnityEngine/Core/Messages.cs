// Part of the stand-in for the Unity engine: finds and calls Unity's messages by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Finds Unity messages on a runtime type and calls them, logging exceptions as Unity does.</summary>
    internal static class Messages
    {
        private static readonly Dictionary<(Type, string), MethodInfo> Cache = new Dictionary<(Type, string), MethodInfo>();
        private static readonly Dictionary<Type, Table> Tables = new Dictionary<Type, Table>();

        /// <summary>When set, exceptions from messages are not logged (engine reset).</summary>
        internal static bool Quiet;

        /// <summary>The per-frame messages of a type.</summary>
        internal sealed class Table
        {
            public MethodInfo Start, FixedUpdate, Update, LateUpdate;
        }

        internal static Table For(Type type)
        {
            if (!Tables.TryGetValue(type, out var t))
            {
                t = new Table
                {
                    Start = Find(type, "Start"),
                    FixedUpdate = Find(type, "FixedUpdate"),
                    Update = Find(type, "Update"),
                    LateUpdate = Find(type, "LateUpdate")
                };
                Tables[type] = t;
            }
            return t;
        }

        /// <summary>The most derived instance method of that name and parameters (none by default), any
        /// visibility.</summary>
        internal static MethodInfo Find(Type type, string name, Type[] parameters = null)
        {
            if (Cache.TryGetValue((type, name), out var found))
            {
                return found;
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                found = t.GetMethod(name, flags, null, parameters ?? Type.EmptyTypes, null);
                if (found != null)
                {
                    break;
                }
            }
            Cache[(type, name)] = found;
            return found;
        }

        internal static void Call(Object target, string name) => Invoke(target, Find(target.GetType(), name));

        /// <summary>Calls the method; an IEnumerator result on a MonoBehaviour is started as a coroutine.</summary>
        internal static void Invoke(Object target, MethodInfo method, object[] arguments = null)
        {
            if (method == null)
            {
                return;
            }
            try
            {
                var result = method.Invoke(target, arguments);
                if (result is IEnumerator routine && target is MonoBehaviour mb)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Log(e.InnerException ?? e);
            }
        }

        internal static void Log(Exception e)
        {
            if (!Quiet)
            {
                Debug.LogException(e);
            }
        }
    }
}
