// Stand-in for UnityEngine.Events (Unity engine): UnityEvent and UnityAction with runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>
    /// Listener list of an event: persistent (inspector-bound) calls, stored as target and method
    /// name so Instantiate copies them onto the clone's objects, then runtime listeners, which
    /// Instantiate does not copy, as in Unity.
    /// </summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized]
        private List<Delegate> _listeners = new List<Delegate>();

        [SerializeField]
        private List<PersistentCall> _persistentCalls = new List<PersistentCall>();

        private List<Delegate> Listeners => _listeners ??= new List<Delegate>();

        public int GetPersistentEventCount() => _persistentCalls.Count;

        internal void AddPersistent(Delegate call) => _persistentCalls.Add(new PersistentCall { target = (Object)call.Target, methodName = call.Method.Name });

        protected void Add(Delegate call) => Listeners.Add(call);

        protected void Remove(Delegate call)
        {
            var i = Listeners.LastIndexOf(call);
            if (i >= 0)
            {
                Listeners.RemoveAt(i);
            }
        }

        /// <summary>
        /// The listeners at the time of the call (listeners may change while it runs): persistent
        /// calls on live objects, as delegates of the event's action type, then runtime ones.
        /// </summary>
        protected Delegate[] Snapshot(Type action)
        {
            var calls = new List<Delegate>();
            foreach (PersistentCall call in _persistentCalls)
            {
                if (!Object.IsNull(call.target))
                {
                    calls.Add(Delegate.CreateDelegate(action, call.target, call.methodName));
                }
            }

            calls.AddRange(Listeners);
            return calls.ToArray();
        }
    }

    /// <summary>An inspector-bound call: a method of an object, by name.</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
    }

    /// <summary>An event without arguments.</summary>
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);

        public void Invoke()
        {
            foreach (UnityAction call in Snapshot(typeof(UnityAction)))
            {
                call();
            }
        }
    }

    /// <summary>An event with one argument.</summary>
    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Snapshot(typeof(UnityAction<T0>)))
            {
                call(arg0);
            }
        }
    }

    /// <summary>An event with two arguments.</summary>
    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);

        public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (UnityAction<T0, T1> call in Snapshot(typeof(UnityAction<T0, T1>)))
            {
                call(arg0, arg1);
            }
        }
    }
}
