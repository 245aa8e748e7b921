// Stand-in for UnityEngine.Component and UnityEngine.Behaviour (Unity engine): parts of a GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A part attached to a GameObject; lookups forward to the GameObject.</summary>
    public class Component : Object
    {
        internal GameObject _gameObject;
        internal bool _awoken;
        internal bool _enableCalled;

        public GameObject gameObject => _gameObject;

        public Transform transform => _gameObject?.transform;

        public override string name
        {
            get => _gameObject != null ? _gameObject.name : base.name;
            set
            {
                if (_gameObject != null)
                {
                    _gameObject.name = value;
                }
                else
                {
                    base.name = value;
                }
            }
        }

        /// <summary>Whether OnEnable is due: enabled (Behaviour) and the object active.</summary>
        internal virtual bool IsEnabledSelf => true;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => gameObject.GetComponentInParent<T>(includeInactive);
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => gameObject.GetComponentsInParent<T>(includeInactive);

        internal override void DestroyNow()
        {
            if (this is Transform && !IsNull(_gameObject) && !_gameObject._destroying)
            {
                Debug.LogError("Can't destroy Transform component of '" + name + "'.");
                return;
            }
            if (_enableCalled)
            {
                _enableCalled = false;
                Messages.Call(this, "OnDisable");
            }
            FinishDestroy();
        }

        /// <summary>OnDestroy (if it woke), then detaches and unregisters.</summary>
        internal void FinishDestroy()
        {
            if (_destroyed)
            {
                return;
            }
            if (this is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
                EngineLoop.Behaviours.Remove(GetInstanceID());
            }
            if (_awoken)
            {
                Messages.Call(this, "OnDestroy");
            }
            _gameObject?._components.Remove(this);
            MarkDestroyed();
        }
    }

    /// <summary>A component that can be enabled and disabled.</summary>
    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                if (IsNull(gameObject) || !gameObject.activeInHierarchy)
                {
                    return;
                }
                if (value && !_enableCalled)
                {
                    _enableCalled = true;
                    Messages.Call(this, "OnEnable");
                }
                else if (!value && _enableCalled)
                {
                    _enableCalled = false;
                    Messages.Call(this, "OnDisable");
                }
            }
        }

        public bool isActiveAndEnabled => _enabled && !_destroyed && !IsNull(gameObject) && gameObject.activeInHierarchy;

        internal override bool IsEnabledSelf => _enabled;
    }
}
