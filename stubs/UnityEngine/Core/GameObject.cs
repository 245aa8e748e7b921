// Stand-in for UnityEngine.GameObject (Unity engine): components, active state, hierarchy lifecycle.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// An object in the scene: a Transform plus components. Becoming active in the hierarchy wakes
    /// (Awake, once) and enables (OnEnable) its components down the hierarchy; becoming inactive
    /// disables them and stops their coroutines.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _destroying;
        internal Scene _scene;
        private Transform _transform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            _scene = SceneManager.GetActiveScene();
            var rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            _transform = rect ? new RectTransform() : new Transform();
            Attach(_transform);
            foreach (var type in components)
            {
                AddComponent(type);
            }
        }

        public Transform transform => _transform;

        public GameObject gameObject => this;

        /// <summary>
        /// Any string is accepted as a tag here; Unity throws when the tag is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        /// <summary>
        /// Any int is stored; Unity logs an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy
        {
            get
            {
                for (var t = _transform; t != null; t = t._parent)
                {
                    if (!t.gameObject._activeSelf)
                    {
                        return false;
                    }
                }
                return !_destroyed;
            }
        }

        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }
            var was = activeInHierarchy;
            _activeSelf = value;
            OnHierarchyActiveChanged(was);
        }

        /// <summary>Runs the messages due when activeInHierarchy may have changed from <paramref name="was"/>.</summary>
        internal void OnHierarchyActiveChanged(bool was)
        {
            var now = activeInHierarchy;
            if (!was && now)
            {
                Activate();
            }
            else if (was && !now)
            {
                Deactivate();
            }
        }

        /// <summary>Awake (first time) and OnEnable for components here and in active children.</summary>
        internal void Activate()
        {
            foreach (var c in _components.ToArray())
            {
                WakeAndEnable(c);
            }
            foreach (var child in _transform._children.ToArray())
            {
                if (child.gameObject._activeSelf && activeInHierarchy)
                {
                    child.gameObject.Activate();
                }
            }
        }

        internal static void WakeAndEnable(Component c)
        {
            if (IsNull(c) || !c.gameObject.activeInHierarchy)
            {
                return;
            }
            if (!c._awoken)
            {
                c._awoken = true;
                Messages.Call(c, "Awake");
            }
            if (!IsNull(c) && c.IsEnabledSelf && !c._enableCalled && c.gameObject.activeInHierarchy)
            {
                c._enableCalled = true;
                Messages.Call(c, "OnEnable");
            }
        }

        /// <summary>OnDisable for enabled components here and below; stops their coroutines.</summary>
        internal void Deactivate()
        {
            foreach (var c in _components.ToArray())
            {
                if (c._enableCalled)
                {
                    c._enableCalled = false;
                    Messages.Call(c, "OnDisable");
                }
                (c as MonoBehaviour)?.StopAllCoroutines();
            }
            foreach (var child in _transform._children.ToArray())
            {
                if (child.gameObject._activeSelf)
                {
                    child.gameObject.Deactivate();
                }
            }
        }

        internal override void DestroyNow()
        {
            if (_destroying || _destroyed)
            {
                return;
            }
            if (activeInHierarchy)
            {
                Deactivate();
            }
            _transform.SetParentRaw(null);
            DestroyTree();
        }

        private void DestroyTree()
        {
            _destroying = true;
            foreach (var child in _transform._children.ToArray())
            {
                child.gameObject.DestroyTree();
            }
            foreach (var c in _components.ToArray())
            {
                c._enableCalled = false;
                c.FinishDestroy();
            }
            MarkDestroyed();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Attaches the component and, first in waking order, the components it requires (two
        /// that require each other don't loop); then Awake/OnEnable if active, requirements first.</summary>
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform))
            {
                return _transform;
            }
            if (type == typeof(RectTransform))
            {
                return _transform as RectTransform ?? MakeRectTransform();
            }
            // There is no check for DisallowMultipleComponent here, so a second component of such
            // a type is attached, where Unity refuses to add it.
            var added = new List<Component>();
            var c = AttachWithRequirements(type, added);
            foreach (var a in added)
            {
                WakeAndEnable(a);
            }
            return c;
        }

        private Component AttachWithRequirements(Type type, List<Component> added)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            Serializer.ApplyDefaults(c, 0);
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (t != null && !t.IsAbstract && GetComponent(t) == null)
                    {
                        AttachWithRequirements(t, added);
                    }
                }
            }
            added.Add(c);
            return c;
        }

        internal void Attach(Component c)
        {
            c._gameObject = this;
            _components.Add(c);
            if (c is MonoBehaviour mb)
            {
                EngineLoop.Behaviours[mb.GetInstanceID()] = mb;
            }
        }

        private RectTransform MakeRectTransform()
        {
            var old = _transform;
            var rt = new RectTransform();
            rt.CopyFrom(old);
            rt._gameObject = this;
            _components[_components.IndexOf(old)] = rt;
            _transform = rt;
            rt._parent = old._parent;
            if (old._parent != null)
            {
                old._parent._children[old._parent._children.IndexOf(old)] = rt;
            }
            rt._children.AddRange(old._children);
            foreach (var child in rt._children)
            {
                child._parent = rt;
            }
            old._children.Clear();
            old.MarkDestroyed();
            return rt;
        }

        public T GetComponent<T>()
        {
            foreach (var c in _components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in _components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            Collect(list, false, true);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (includeInactive || activeInHierarchy)
            {
                var c = GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            foreach (var child in _transform._children)
            {
                var c = child.gameObject.GetComponentInChildren<T>(includeInactive);
                if (c != null)
                {
                    return c;
                }
            }
            return default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(list, true, includeInactive);
            return list.ToArray();
        }

        private void Collect<T>(List<T> list, bool recurse, bool includeInactive)
        {
            if (includeInactive || activeInHierarchy)
            {
                foreach (var c in _components)
                {
                    if (c is T t)
                    {
                        list.Add(t);
                    }
                }
            }
            if (recurse)
            {
                foreach (var child in _transform._children)
                {
                    child.gameObject.Collect(list, true, includeInactive);
                }
            }
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (var t = _transform; t != null; t = t._parent)
            {
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    var c = t.gameObject.GetComponent<T>();
                    if (c != null)
                    {
                        return c;
                    }
                }
            }
            return default;
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (var t = _transform; t != null; t = t._parent)
            {
                t.gameObject.Collect(list, false, includeInactive);
            }
            return list.ToArray();
        }

        /// <summary>An active object by name, or by path "a/b/c" from an active object named a.</summary>
        public static GameObject Find(string name)
        {
            // A leading slash is dropped, and the first name can match any active object, parented
            // or not; in Unity a leading slash restricts the match to objects without a parent.
            var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
            foreach (var o in Live.Values)
            {
                if (o is GameObject go && go.name == parts[0] && go.activeInHierarchy)
                {
                    if (parts.Length == 1)
                    {
                        return go;
                    }
                    var found = go.transform.Find(parts[1]);
                    if (found != null && found.gameObject.activeInHierarchy)
                    {
                        return found.gameObject;
                    }
                }
            }
            return null;
        }
    }
}
