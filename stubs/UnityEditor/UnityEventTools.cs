// Stand-in for UnityEditor.Events.UnityEventTools (Unity editor): binds inspector (persistent) listeners.
using UnityEngine.Events;

namespace UnityEditor.Events
{
    /// <summary>
    /// Adds a listener as the inspector stores it in a scene or prefab: kept by target and method
    /// name, so clones made by Instantiate call the method on their own copy of the target.
    /// </summary>
    public static class UnityEventTools
    {
        public static void AddPersistentListener<T0>(UnityEvent<T0> unityEvent, UnityAction<T0> call) => unityEvent.AddPersistent(call);
    }
}
