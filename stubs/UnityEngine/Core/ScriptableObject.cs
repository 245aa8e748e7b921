// Stand-in for UnityEngine.ScriptableObject (Unity engine): data objects outside the scene.
using System;

namespace UnityEngine
{
    /// <summary>A data object; CreateInstance fills serializer defaults and calls Awake and OnEnable.</summary>
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Serializer.ApplyDefaults(so, 0);
            so.Wake();
            return so;
        }

        internal void Wake()
        {
            Messages.Call(this, "Awake");
            Messages.Call(this, "OnEnable");
        }

        internal override void DestroyNow()
        {
            Messages.Call(this, "OnDisable");
            Messages.Call(this, "OnDestroy");
            MarkDestroyed();
        }
    }
}
