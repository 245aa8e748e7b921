using System;
using System.Linq;
using Game.World.Cameras;
using Game.World.GameManagers;
using Game.World.Interactables;
using Game.World.Players;
using Game.World.Players.Units;
using Game.World.Players.Units.PathFinders;
using Host;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace Game.Tests
{
    /// <summary>
    /// The host's World scene for the game-flow tests, with what a person's seat adds to it: the
    /// camera rig (CameraMovement and its bounds), the UI event system, and the path display
    /// (arrows and end marker, cloned from templates) on the person's hero. Clicks go through the
    /// world camera as the mouse would.
    /// </summary>
    internal static class FlowScene
    {
        public static void Load()
        {
            SceneManager.RegisterScene(WorldScene.Name, WorldScene.Build);
            SceneManager.LoadScene(WorldScene.Name);
        }

        public static Player Player(string name) => GameManager.Instance.players.Single(x => x.playerData.name == name);

        public static Unit Hero(Player player) => player.GetUnits().Single();

        /// <summary>Hands a seat to a person (before the first frame, when the first turn starts).</summary>
        public static Player Human(string name)
        {
            Player player = Player(name);
            player.playerData.isAi = false;
            Rig(player);
            return player;
        }

        /// <summary>The scene parts a person's seat needs, added before the first frame.</summary>
        public static void Rig(Player player)
        {
            Camera camera = WorldManager.Instance.WorldCamera;
            camera.gameObject.tag = "MainCamera";
            camera.gameObject.AddComponent<CameraMovement>();
            var bounds = new GameObject("CameraCollider").AddComponent<BoxCollider2D>();
            bounds.size = new Vector2(100, 100);
            bounds.enabled = false;
            new GameObject("EventSystem").AddComponent<EventSystem>();
            Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);

            var templates = new GameObject("FlowPrefabs");
            templates.SetActive(false);
            var end = new GameObject("PathEnd");
            end.transform.SetParent(templates.transform);
            end.AddComponent<SpriteRenderer>();
            end.AddComponent<BoxCollider2D>();
            end.AddComponent<Interactable>();
            var arrow = new GameObject("PathArrow");
            arrow.transform.SetParent(templates.transform);
            arrow.AddComponent<SpriteRenderer>();
            arrow.AddComponent<BoxCollider2D>().size = new Vector2(0.3f, 0.3f);
            var indicator = Hero(player).gameObject.AddComponent<PathIndicator>();
            TestWorld.Set(indicator, "pathEndIndicatorPrefab", end.AddComponent<PathEndIndicator>());
            TestWorld.Set(indicator, "pathNodeIndicatorPrefab", arrow.AddComponent<PathNodeIndicator>());
        }

        /// <summary>A left click (press, then release a frame later) on a world position.</summary>
        public static void Click(Vector3 world)
        {
            Input.mousePosition = WorldManager.Instance.WorldCamera.WorldToScreenPoint(world);
            Input.SetMouseButton(0, true);
            EngineLoop.RunFrame();
            Input.SetMouseButton(0, false);
            EngineLoop.RunFrame();
            Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        }

        /// <summary>Runs frames until done holds; false when it does not within the cap.</summary>
        public static bool RunUntil(Func<bool> done, int cap = 3000)
        {
            for (var i = 0; i < cap && !done(); i++)
            {
                EngineLoop.RunFrame();
            }

            return done();
        }
    }
}
