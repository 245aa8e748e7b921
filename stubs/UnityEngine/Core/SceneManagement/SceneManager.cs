// Stand-in for UnityEngine.SceneManagement (Unity engine): scenes built in code by registered builders.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    /// <summary>A loaded scene: its name, build index (registration order) and root objects.</summary>
    public struct Scene : IEquatable<Scene>
    {
        internal int handle;

        internal Scene(int handle, string name, int buildIndex)
        {
            this.handle = handle;
            this.name = name;
            this.buildIndex = buildIndex;
        }

        public string name { get; }

        public int buildIndex { get; }

        public GameObject[] GetRootGameObjects()
        {
            var roots = new List<GameObject>();
            foreach (var o in Object.Live.Values)
            {
                if (o is GameObject go && go.transform.parent == null && go._scene.handle == handle)
                {
                    roots.Add(go);
                }
            }
            return roots.ToArray();
        }
        public bool Equals(Scene other) => handle == other.handle;
        public override bool Equals(object other) => other is Scene s && handle == s.handle;
        public override int GetHashCode() => handle;
    }

    /// <summary>
    /// Scenes are built in code: the host registers a builder per scene name (build index =
    /// registration order). Loading destroys every object not kept with DontDestroyOnLoad, makes
    /// the scene active and runs its builder, all at once.
    /// </summary>
    public static class SceneManager
    {
        private static readonly List<(string name, Action build)> Scenes = new List<(string, Action)>();
        private static int _nextHandle = 1;
        private static Scene _active = new Scene(1, "", -1);

        internal static readonly Scene DontDestroyOnLoadScene = new Scene(-1, "DontDestroyOnLoad", -1);

        public static void RegisterScene(string name, Action build)
        {
            var i = Scenes.FindIndex(s => s.name == name);
            if (i >= 0)
            {
                Scenes[i] = (name, build);
            }
            else
            {
                Scenes.Add((name, build));
            }
        }

        public static Scene GetActiveScene() => _active;

        public static void LoadScene(string sceneName) => Load(Scenes.FindIndex(s => s.name == sceneName), sceneName);

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            LoadScene(sceneName);
            return new AsyncOperation();
        }

        private static void Load(int index, string what)
        {
            if (index < 0 || index >= Scenes.Count)
            {
                Debug.LogError($"Scene '{what}' couldn't be loaded because it has not been registered.");
                return;
            }
            foreach (var o in new List<Object>(Object.Live.Values))
            {
                if (o is GameObject go && !Object.IsNull(go) && go.transform.parent == null
                    && go._scene.handle != DontDestroyOnLoadScene.handle)
                {
                    Object.DestroyImmediate(go);
                }
            }
            _active = new Scene(++_nextHandle, Scenes[index].name, index);
            Scenes[index].build();
        }

        internal static void ResetActiveScene() => _active = new Scene(++_nextHandle, "", -1);
    }
}
