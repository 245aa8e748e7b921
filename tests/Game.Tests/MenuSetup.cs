using System;
using System.IO;
using System.Reflection;
using DradariaSettings;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Tests
{
    /// <summary>
    /// Pieces the menu and HUD tests build views from: UI elements made as a scene would hold them,
    /// and a fresh settings file for each test.
    /// </summary>
    public static class MenuSetup
    {
        /// <summary>
        /// Forgets the settings in memory and on disk. SettingsManager fixes its file path the first
        /// time it is touched (the persistent folder never changes in the game), so the folder of
        /// that path is made again here.
        /// </summary>
        public static string FreshSettings()
        {
            typeof(SettingsManager).GetField("_settings", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            var path = (string)typeof(SettingsManager).GetField("FilePath", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.Delete(path);
            return path;
        }

        /// <summary>A component on a new active UI object (a RectTransform), under parent when given.</summary>
        public static T Make<T>(string name, Transform parent = null) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            if (parent != null)
            {
                go.transform.SetParent(parent);
            }

            return go.AddComponent<T>();
        }

        public static TextMeshProUGUI Text(Transform parent) => Make<TextMeshProUGUI>("Text", parent);

        public static Image Image(Transform parent) => Make<Image>("Image", parent);

        /// <summary>A template kept across scene loads under an inactive holder, as a prefab is.</summary>
        public static GameObject Prefab(string name)
        {
            var holder = new GameObject("Prefabs");
            holder.SetActive(false);
            UnityEngine.Object.DontDestroyOnLoad(holder);
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(holder.transform);
            return go;
        }

        /// <summary>
        /// A view wired by fill before it wakes, as a loaded scene has it; left inactive (a closed
        /// view) unless active.
        /// </summary>
        public static T View<T>(Action<T> fill, bool active = true) where T : Component
        {
            var go = new GameObject(typeof(T).Name, typeof(RectTransform));
            go.SetActive(false);
            var view = go.AddComponent<T>();
            fill(view);
            go.SetActive(active);
            return view;
        }
    }
}
