using System;
using System.Linq;
using TMPro;
using UI.Menu;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Tests
{
    /// <summary>
    /// Pieces the menu and HUD tests build views from: UI elements made as a scene would hold them.
    /// </summary>
    public static class MenuSetup
    {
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

        /// <summary>The selected-level panel: title, description, difficulty and icon.</summary>
        public static SelectedLevelInfoView LevelInfo()
        {
            return View<SelectedLevelInfoView>(x =>
            {
                TestWorld.Set(x, "title", Text(x.transform));
                TestWorld.Set(x, "description", Text(x.transform));
                TestWorld.Set(x, "mapDifficult", Text(x.transform));
                TestWorld.Set(x, "icon", Image(x.transform));
            });
        }

        /// <summary>A level list row template: icon, background, title and player count.</summary>
        public static LevelSelectionItemView LevelRow()
        {
            GameObject row = Prefab("LevelRow");
            LevelSelectionItemView view = row.AddComponent<LevelSelectionItemView>();
            TestWorld.Set(view, "icon", Image(row.transform));
            TestWorld.Set(view, "background", Image(row.transform));
            TestWorld.Set(view, "title", Text(row.transform));
            TestWorld.Set(view, "playersCount", Text(row.transform));
            return view;
        }

        /// <summary>Every text under a view, hidden ones too.</summary>
        public static string[] Texts(Component view) => view.GetComponentsInChildren<TextMeshProUGUI>(true).Select(x => x.text).ToArray();

        /// <summary>The loading screen, closed: it wakes (and stays across scene loads) when a load opens it.</summary>
        public static LoadSceneView LoadingScreen() => View<LoadSceneView>(x =>
        {
            x.canvasGroup = x.gameObject.AddComponent<CanvasGroup>();
            x.percentLoaded = Text(x.transform);
            x.loadFill = Image(x.transform);
        }, false);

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
