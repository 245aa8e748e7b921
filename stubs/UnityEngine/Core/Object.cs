// Stand-in for UnityEngine.Object (Unity engine): identity, Unity null, Destroy, Instantiate, Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Base of everything the engine tracks. Every live object is kept in a registry (in creation
    /// order); destroyed objects compare equal to null.
    /// </summary>
    public class Object
    {
        /// <summary>All live objects by instance id (ids grow, so this is creation order).</summary>
        internal static readonly SortedDictionary<int, Object> Live = new SortedDictionary<int, Object>();
        private static int _nextId;

        private int _id;
        private string _name = "";
        internal bool _destroyed;

        public Object()
        {
            InitObject();
        }

        /// <summary>Gives an id and registers; also used for objects made without a constructor.</summary>
        internal void InitObject()
        {
            _id = ++_nextId;
            Live[_id] = this;
        }

        public virtual string name
        {
            get => _name;
            set => _name = value;
        }

        public int GetInstanceID() => _id;

        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o._destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && _destroyed;

        public override int GetHashCode() => _id;

        public override string ToString() => $"{name} ({GetType().FullName})";

        /// <summary>Destroys at the end of the current frame.</summary>
        public static void Destroy(Object obj) => Destroy(obj, 0f);

        /// <summary>Destroys at the end of the first frame at least t seconds of game time later.</summary>
        public static void Destroy(Object obj, float t)
        {
            if (!IsNull(obj))
            {
                EngineLoop.ScheduleDestroy(obj, Time.time + t);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsNull(obj))
            {
                obj.DestroyNow();
            }
        }

        /// <summary>Runs the destroy messages, then unregisters and marks destroyed.</summary>
        internal virtual void DestroyNow()
        {
            MarkDestroyed();
        }

        internal void MarkDestroyed()
        {
            _destroyed = true;
            Live.Remove(_id);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (!IsNull(go))
            {
                go.transform.root.gameObject._scene = SceneManagement.SceneManager.DontDestroyOnLoadScene;
            }
        }

        public static T Instantiate<T>(T original) where T : Object =>
            (T)Cloner.Clone(original, null, false, default, default, true);

        public static T Instantiate<T>(T original, Transform parent) where T : Object =>
            (T)Cloner.Clone(original, parent, false, default, default, false);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Cloner.Clone(original, null, true, position, rotation, true);

        /// <summary>The first live object of T (components and game objects: active ones only).</summary>
        public static T FindObjectOfType<T>(bool includeInactive = false) where T : Object
        {
            foreach (var o in Live.Values)
            {
                if (o is T t && IsFindable(o, includeInactive))
                {
                    return t;
                }
            }
            return null;
        }

        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object
        {
            var result = new List<T>();
            foreach (var o in Live.Values)
            {
                if (o is T t && IsFindable(o, includeInactive))
                {
                    result.Add(t);
                }
            }
            return result.ToArray();
        }

        private static bool IsFindable(Object o, bool includeInactive)
        {
            switch (o)
            {
                case GameObject go:
                    return includeInactive || go.activeInHierarchy;
                case Component c:
                    return !IsNull(c.gameObject) && (includeInactive || c.gameObject.activeInHierarchy);
                default:
                    return true;
            }
        }
    }
}
