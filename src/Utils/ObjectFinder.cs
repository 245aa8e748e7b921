/*
 * Collects the GameObjects of the active scene, inactive ones included, and queries their
 * components by type, interface, distance or name. Each query rebuilds the full list through
 * FindAllObjectsInScene and takes only the first matching component on each object.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Utils {
    public static class ObjectFinder {
        public static List<GameObject> FindAllObjectsInScene() {
            Scene activeScene = SceneManager.GetActiveScene();
            GameObject[] rootObjects = activeScene.GetRootGameObjects();
            // FindObjectsOfTypeAll also returns objects outside the active scene, such as loaded
            // assets. The filter below keeps only descendants of this scene's root objects.
            GameObject[] total = Resources.FindObjectsOfTypeAll<GameObject>();
            var others = total
                .Where(t => t.transform.root)
                .Where(t => rootObjects.Any(t1 => t.transform.root == t1.transform && t != t1));
            // Root objects come first, followed by their descendants. The t != t1 check keeps
            // roots from being added twice.
            List<GameObject> list = rootObjects.ToList();
            list.AddRange(others);
            return list;
        }

        public static List<T> FindObjectInScene<T>() where T : MonoBehaviour {
            return FindAllObjectsInScene()
                .Select(x => x.GetComponent<T>())
                .Where(x => x != null)
                .ToList();
        }
        
        /// <summary>
        /// Unlike the MonoBehaviour overload, T may be an interface here, as TranslationChange does
        /// with ITranslatable.
        /// </summary>
        public static List<T> FindObjectInSceneImplements<T>() {
            return FindAllObjectsInScene()
                .Select(x => x.GetComponent<T>())
                .Where(x => x != null)
                .ToList();
        }
        
        public static List<T> FindObjectInScene<T>(Vector3 position, float distance) where T : MonoBehaviour {
            return FindAllObjectsInScene()
                .Where(x => Vector2.Distance(position, x.transform.position) <= distance)
                .Select(x => x.GetComponent<T>())
                .Where(x => x != null)
                .ToList();
        }
        
        public static GameObject FindObjectInScene(string name) {
            // Returns the first exact, case-sensitive name match in root-then-descendant order, or
            // null if there is none.
            return FindAllObjectsInScene().FirstOrDefault(x => x.name == name);
        }
    }
}
