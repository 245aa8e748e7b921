using UnityEngine;

/// <summary>
/// Base class of the scene's single instances (managers and views). <see cref="Instance"/> is the
/// object that registered itself in <see cref="Awake"/>, else the first object of that type in the
/// scene, active or not (views that hide themselves in their own Awake), else null.
/// </summary>
public class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                T[] found = Resources.FindObjectsOfTypeAll<T>();
                _instance = found.Length > 0 ? found[0] : null;
            }

            return _instance;
        }
    }

    protected virtual void Awake()
    {
        _instance = this as T;
    }
}
