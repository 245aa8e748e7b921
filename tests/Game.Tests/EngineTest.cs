using System;
using System.IO;
using System.Reflection;
using DradariaSettings;
using Game.World.Buildings.ResourceBuildings;
using Game.World.GameManagers;
using Game.World.Items.Resources;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Base of every test: the stand-in engine is static, so each test starts from an empty scene,
    /// a seeded Random, the mouse off the screen, an empty persistent data folder and no static state left by the last test.
    /// The folder is one per test process (emptied between tests), as the game's never moves:
    /// SettingsManager fixes its file path the first time it is touched. Errors logged by
    /// messages and coroutines (Console.Error) are captured in Errors.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        protected static readonly string DataPath = Path.Combine(Path.GetTempPath(), "GameTests", Guid.NewGuid().ToString("N"));
        private readonly TextWriter _console = Console.Error;
        private readonly StringWriter _errors = new StringWriter();

        protected EngineTest()
        {
            Console.SetError(_errors);
            EngineLoop.Reset();
            UnityEngine.Random.InitState(12345);
            Input.mousePosition = new Vector3(-5000, -5000, 0);
            Empty();
            Application.persistentDataPath = DataPath;
            ForgetSettings();
        }

        /// <summary>The settings file, where SettingsManager keeps it.</summary>
        protected static string SettingsFile => Path.Combine(DataPath, "dradariaSettings.json");

        /// <summary>What was logged to Console.Error so far.</summary>
        protected string Errors => _errors.ToString();

        /// <summary>The gold in a player's stock.</summary>
        protected static float GoldOf(Game.World.Players.Player player) => player.ResourceInventory[Game.World.Items.Resources.ResourceType.Gold]?.value ?? 0f;

        /// <summary>The gold resource, as the World scene's first mine yields it.</summary>
        protected static ResourceData SceneGold => UnityEngine.Object.FindObjectOfType<ResourceBuilding>().resourcesPerTurn[0].resourceData;

        /// <summary>The world map's cell at a position, as a unit's node blocker looks it up.</summary>
        protected static global::Pathfinding.GraphNode Cell(UnityEngine.Vector3 position) => global::Pathfinding.PathFinder.Instance.GetClosest(position);

        /// <summary>SettingsManager drops its cached settings, so the next use reads the file again.</summary>
        protected static void ForgetSettings() =>
            typeof(SettingsManager).GetField("_settings", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

        /// <summary>Loads the host's World scene (its first frame not run yet).</summary>
        protected static void LoadWorldScene()
        {
            SceneManager.RegisterScene(WorldScene.Name, WorldScene.Build);
            SceneManager.LoadScene(WorldScene.Name);
        }

        /// <summary>Loads the host's World scene and runs its first frame.</summary>
        protected static void StartWorldScene()
        {
            LoadWorldScene();
            EngineLoop.RunFrame();
        }

        /// <summary>Ends turns until the calendar has passed the given number of days.</summary>
        protected static void PassDays(int days)
        {
            var turnManager = TurnManager.Instance;
            for (var end = turnManager.turn + days; turnManager.turn < end;)
            {
                turnManager.EndTurn();
            }
        }

        /// <summary>Runs frames until done holds; false when it does not within max frames.</summary>
        public static bool RunUntil(Func<bool> done, int max = 3000)
        {
            for (var i = 0; i < max && !done(); i++)
            {
                EngineLoop.RunFrame();
            }

            return done();
        }

        public virtual void Dispose()
        {
            EngineLoop.Reset();
            Console.SetError(_console);
            Empty();
        }

        private static void Empty()
        {
            if (Directory.Exists(DataPath))
            {
                Directory.Delete(DataPath, true);
            }

            Directory.CreateDirectory(DataPath);
        }
    }
}
