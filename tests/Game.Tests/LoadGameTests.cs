using System;
using System.IO;
using System.Linq;
using Game.World.GameManagers;
using Game.World.Players;
using Game.World.Players.Units;
using Host;
using SaveSystem;
using SaveSystem.SaveItems;
using TMPro;
using UI.Menu;
using UI.Save;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Utils;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>
    /// Loading a saved game, in the same scene and from the menu: loaded armies join their owners
    /// and the loaded world plays on.
    /// </summary>
    public class LoadGameTests : EngineTest
    {
        private readonly StringWriter _errors = new StringWriter();
        private readonly TextWriter _console = Console.Error;

        public LoadGameTests()
        {
            Console.SetError(_errors);
            SceneManager.RegisterScene(WorldScene.Name, BuildWorld);
            SceneManager.RegisterScene("Menu", BuildMenu);
        }

        public override void Dispose()
        {
            Console.SetError(_console);
            base.Dispose();
        }

        [Fact]
        public void LoadGame_LoadedArmiesJoinTheirOwnersOnce()
        {
            SceneManager.LoadScene(WorldScene.Name);
            EngineLoop.RunFrame();
            Player a = GameManager.Instance.players[0];
            Guid heroId = a.GetUnits().Single().Id;
            SaveManager.Instance.Save("Slot");

            SaveMenuView.Instance.Load("Slot");
            SaveMenuView.Instance.Load("Slot");

            Unit loaded = a.GetUnits(false).Single();
            Assert.Equal(heroId, loaded.Id);
            Assert.Same(a, loaded.Player);
            Assert.Same(a.transform, loaded.transform.parent);
            Assert.Same(loaded, a.ActiveUnit);
            Assert.Equal(2, ObjectFinder.FindObjectInScene<UnitSaveItem>().Count);
            Assert.Equal("", _errors.ToString());
        }

        [Fact]
        public void StartLevel_FromASavedGame_TheComputerPlaysOnWithItsLoadedHero()
        {
            SceneManager.LoadScene(WorldScene.Name);
            EngineLoop.RunFrame();
            Unit saved = GameManager.Instance.players[0].GetUnits().Single();
            Guid heroId = saved.Id;
            Vector3 savedAt = saved.transform.position;
            SaveManager.Instance.Save("Slot");

            SceneManager.LoadScene("Menu");
            SaveMenuView.Instance.Load("Slot");
            Assert.True(RunUntil(() => GameManager.Instance != null));
            EngineLoop.RunFrame();
            Assert.False(GameManager.Instance.IsLoaded);
            Assert.True(RunUntil(() => GameManager.Instance.IsLoaded));

            Player a = GameManager.Instance.players[0];
            Unit hero = a.GetUnits().Single();
            Assert.Equal(heroId, hero.Id);
            Assert.Same(a, TurnManager.Instance.GetCurrentPlayer());
            EngineLoop.RunFrames(300);
            Assert.NotEqual(savedAt, hero.transform.position);
            Assert.Equal("", _errors.ToString());
        }

        private static bool RunUntil(Func<bool> done)
        {
            for (int i = 0; i < 1000 && !done(); i++)
            {
                EngineLoop.RunFrame();
            }

            return done();
        }

        /// <summary>
        /// The World scene with what its prefabs, data registry and UI hold in the game: heroes
        /// made from a prefab with a save item, data with ids, save items on players, the save view.
        /// </summary>
        private static void BuildWorld()
        {
            WorldScene.Build();
            GameObject prefabs = ObjectFinder.FindObjectInScene("Prefabs");
            Object.DontDestroyOnLoad(prefabs);
            Unit heroPrefab = Object.Instantiate(prefabs.GetComponentInChildren<Unit>(true), prefabs.transform);
            heroPrefab.gameObject.AddComponent<UnitSaveItem>();
            GameObjectManager registry = GameObjectManager.Instance;
            var id = 1;
            foreach (Unit unit in ObjectFinder.FindObjectInScene<Unit>())
            {
                unit.gameObject.AddComponent<UnitSaveItem>();
                unit.unitData.prefab = heroPrefab;
                unit.unitData.id = id++;
                unit.hero.heroData.id = id++;
                registry.unitData.Add(unit.unitData);
                registry.heroData.Add(unit.hero.heroData);
            }

            foreach (var creature in registry.unitData.SelectMany(x => x.creatures).Where(x => x != null).Select(x => x.creatureData).Distinct())
            {
                creature.id = id++;
                registry.creatureData.Add(creature);
            }

            foreach (Player player in GameManager.Instance.players)
            {
                player.gameObject.AddComponent<PlayerSaveItem>();
                player.gameObject.AddComponent<FoW.FogOfWarTeam>().team = player.playerData.team;
            }

            var view = new GameObject("SaveMenu");
            view.SetActive(false);
            view.AddComponent<SaveMenuView>();
        }

        /// <summary>The main menu: the save index, its load list and the loading screen kept across scenes.</summary>
        private static void BuildMenu()
        {
            new GameObject("SaveManager").AddComponent<SaveManager>();
            new GameObject("SaveMenu").AddComponent<SaveMenuView>();
            var loading = new GameObject("LoadSceneView");
            loading.SetActive(false);
            LoadSceneView view = loading.AddComponent<LoadSceneView>();
            view.canvasGroup = loading.AddComponent<CanvasGroup>();
            view.percentLoaded = loading.AddComponent<TextMeshProUGUI>();
            view.loadFill = loading.AddComponent<Image>();
        }
    }
}
