using System.Reflection;
using Utils.Globals.Attributes;
using UnityEngine;

namespace Utils.Globals {
    /// <summary>
    /// Static fields are per closed generic type, so each T keeps its own instance.
    /// </summary>
    public class GlobalScriptableObject<T> : ScriptableObject where T : GlobalScriptableObject<T>, new() {
        public void UpdateAsset() {
        }

        private static T instance;
        private static GlobalAttribute config;

        // Use reflection to see if the GlobalAttribute has been defined for this class
        private static GlobalAttribute Config {
            get {
                if (config == null) {
                    // Falls back to a default attribute with no path, so UseAsset is false when
                    // none is declared.
                    config = typeof(T).GetCustomAttribute(typeof(GlobalAttribute)) as GlobalAttribute ?? new GlobalAttribute();
                }
                return config;
            }
        }

        private static T Get()
        {
            if (instance != null)
            {
                return instance;
            }

            // The instance is built with CreateInstance, which ScriptableObjects require instead
            // of new; it is not loaded from an asset.
            var t = default(T);
            if (t == null)
            {
                t = ScriptableObject.CreateInstance<T>();
            }

            return t;
        }

        // Get the unique GlobalScriptableObject. Create it if it does not exist.
        public static T Instance => instance == null ? (instance = Get()) : instance;
    }
}
