/*
 * Tests the SaveManager end to end against the world scene. Each save test changes the scene's
 * state, saves to a slot, changes it again, loads, and checks that the saved state returned. Other
 * tests cover the save index and deleting saves, loading from the menu scene across frames, and
 * campaign progress. The campaign test builds the campaign object twice around EngineLoop.Reset,
 * so only what was persisted can reach the second one.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Game.World.Buildings.LevelBuildings;
using Game.World.Buildings.ResourceBuildings;
using Game.World.GameManagers;
using Game.World.Items.Resources;
using Game.World.Players;
using Game.World.Players.Units;
using Game.World.Quests;
using Game.World.Quests.QuestTasks;
using Game.World.Quests.QuestTasks.QuestTaskObjectives;
using GameSelection;
using Host;
using SaveSystem;
using SaveSystem.SaveItems;
using SaveSystem.SaveItems.Buildings;
using UI.Save;
using UnityEngine;
using UnityEngine.SceneManagement;
using Utils;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Saving the world to a slot, loading it back (in the same scene and from the menu), the save
    /// index, and campaign progress.
    /// </summary>
    public class SaveLoadTests : EngineTest
    {
        [Fact]
        public void SaveGame_WritesNumberedSlotsAndIndex()
        {
            StartWorldScene();
            TurnManager.Instance.day = 3;

            SaveManager.Instance.Save();
            SaveManager.Instance.Save();
            SaveManager.Instance.Save("quicksave");

            // A save with no name gets the default name; later names take the count of saves
            // already listed as a suffix. Example: 0 saves gives "QuickSave", 1 gives
            // "QuickSave1", and "quicksave" with 2 listed gives "quicksave2".
            Assert.Equal(new[] { "QuickSave", "QuickSave1", "quicksave2" }, SaveManager.Instance.gameSaves.Select(x => x.fileSaveName));
            Assert.All(SaveManager.Instance.gameSaves, x => Assert.True(File.Exists(x.savePath)));
            // The second slot is read as raw JSON with Newtonsoft, so its contents are checked
            // without the loader.
            string json = File.ReadAllText(SaveManager.Instance.gameSaves[1].savePath);
            var saved = Newtonsoft.Json.JsonConvert.DeserializeObject<WorldSaveData>(json);
            Assert.Equal(WorldScene.Name, saved.sceneName);
            Assert.Equal(3, saved.turnSaveData.day);
            // One saved unit entry is expected for each UnitSaveItem in the scene, and the world
            // scene has two players.
            Assert.Equal(ObjectFinder.FindObjectInScene<UnitSaveItem>().Count, saved.units.Count);
            Assert.Equal(2, saved.players.Count);
            Assert.True(File.Exists(Path.Combine(DataPath, "gameSaves.json")));
        }

        [Fact]
        public void LoadGame_BringsBackWhatWasSaved()
        {
            StartWorldScene();
            Player a = GameManager.Instance.players[0];
            Player b = GameManager.Instance.players[1];
            Unit hero = a.GetUnits().Single();
            System.Guid heroId = hero.Id;
            ResourceBuilding mine = Object.FindObjectOfType<ResourceBuilding>();
            mine.BaseWorldObject.SetOwner(a);
            hero.transform.position = new Vector3(2, 2, 0);
            hero.creatures[0].count = 7;
            // A castle's lasting bonus, kept by id in the scene's registry as its asset is.
            var bonus = TestWorld.Data<Game.Battle.BattleUnits.Modifiers.DefenceWallModifier>("Bonus");
            // The bonus gets an id and a place in the scene's registry, so the save can refer to
            // it by id. The Assert.Same below shows the load resolves that id to this same object.
            bonus.id = 3;
            GameObjectManager.Instance.battleUnitModifiers.Add(bonus);
            hero.AddBattleUnitModifier(bonus);
            a.ResourceInventory.Set(new ResourceValue(1234, SceneGold));
            byte[] fog = null;
            a.GetComponent<FoW.FogOfWarTeam>().GetTotalFogValues(ref fog);
            TurnManager.Instance.turn = 5;
            TurnManager.Instance.day = 5;
            SaveManager.Instance.Save("Slot");

            // Each change after the save is one the load must undo. The turn goes from 5 to 9 and
            // must read 5 again afterwards.
            hero.transform.position = new Vector3(-2, -2, 0);
            hero.creatures[0].count = 1;
            a.ResourceInventory[ResourceType.Gold].value = 0;
            mine.BaseWorldObject.SetOwner(b);
            a.GetComponent<FoW.FogOfWarTeam>().SetTotalFogValues(new byte[fog.Length]);
            TurnManager.Instance.turn = 9;
            SaveManager.Instance.Load("Slot");
            SaveManager.Instance.Load("Slot");

            // Loaded twice, the army is there once and joins its owner; the castle's garrison comes
            // back as its garrison, not as a field army.
            Unit loaded = ObjectFinder.FindObjectInScene<Unit>().Single(x => x.Id == heroId);
            Assert.Same(loaded, a.GetUnits(false).Single());
            Assert.Same(a.transform, loaded.transform.parent);
            Assert.Same(loaded, a.ActiveUnit);
            // Unity's overloaded == makes a destroyed object equal null, so this passes only if
            // loading replaced the old army object instead of updating it.
            Assert.True(hero == null);
            Assert.Equal(new Vector3(2, 2, 0), loaded.transform.position);
            Assert.Equal(a, loaded.Player);
            Assert.Equal("Anna", loaded.hero.heroData.heroName);
            Assert.Equal(7, loaded.creatures[0].count);
            Assert.Same(bonus, Assert.Single(loaded.battleUnitModifiers));
            Assert.Equal(1234, a.ResourceInventory[ResourceType.Gold].value);
            // Assert.Equal on byte arrays compares contents, so the fog must match value by value.
            Assert.Equal(fog, a.GetComponent<FoW.FogOfWarTeam>().fogValuesTotal);
            Assert.Equal(a, Object.FindObjectOfType<ResourceBuilding>().BaseWorldObject.GetOwner());
            Assert.Equal(5, TurnManager.Instance.turn);
            // Load is expected to finish within the call, leaving no load pending.
            Assert.False(SaveManager.Instance.IsLoading());
        }

        [Fact]
        public void LoadGame_BringsBackALevelBuilding()
        {
            StartWorldScene();
            var template = TestWorld.MapObject<LevelBuilding>("Shrine", Vector3.zero);
            template.buildingData = TestWorld.Data<LevelBuildingData>("Shrine");
            template.gameObject.AddComponent<LevelBuildingSaveItem>();
            // Beside the mine's template, in the scene's registry, as a prefab is.
            template.transform.SetParent(GameObjectManager.Instance.resourceBuildings[0].transform.parent);
            template.gameObject.SetActive(true);
            // The template is registered in levelBuildings, so loading can rebuild the shrine from
            // it.
            GameObjectManager.Instance.levelBuildings.Add(template);
            LevelBuilding shrine = Object.Instantiate(template, SaveManager.Instance.buildingsTransform);
            shrine.transform.position = new Vector3(-5, -4, 0);
            EngineLoop.RunFrame();
            Unit hero = GameManager.Instance.players[0].GetUnits().Single();
            System.Guid heroId = hero.Id;
            // The entered hero is checked after loading by Id only, because loading replaces unit
            // objects.
            shrine.unitsEntered.Add(hero);
            System.Guid shrineId = shrine.GetComponent<LevelBuildingSaveItem>().id;
            SaveManager.Instance.Save("Slot");

            SaveManager.Instance.Load("Slot");

            LevelBuilding loaded = ObjectFinder.FindObjectInScene<LevelBuilding>().Single();
            Assert.Equal(new Vector3(-5, -4, 0), loaded.transform.position);
            Assert.Equal(shrineId, loaded.GetComponent<LevelBuildingSaveItem>().id);
            Assert.Equal(heroId, loaded.unitsEntered.Single().Id);
        }

        [Fact]
        public void LoadGame_BringsBackAQuestsKillObjectiveThatOneKillCompletesOnce()
        {
            StartWorldScene();
            Player a = GameManager.Instance.players[0];
            Unit guard = GameManager.Instance.neutralPlayer.GetUnits().Single();
            System.Guid guardId = guard.Id;
            var objective = new GameObject("Objective").AddComponent<KillUnitTaskObjective>();
            objective.target = guard.gameObject;
            var task = new QuestTask { questTaskObjectives = new List<QuestTaskObjective> { objective }, questDependentItems = new List<QuestDependentItem>() };
            var quest = new Quest { questTasks = new List<QuestTask> { task } };
            a.questContainer.Add(quest);
            var completions = 0;
            // Only changes to Completed are counted. A completion reported twice, for example by
            // an objective still hooked up from before the load, would leave 2.
            quest.QuestStatusChanged += (_, status) => completions += status == QuestStatus.Completed ? 1 : 0;
            EngineLoop.RunFrame();
            SaveManager.Instance.Save("Slot");

            SaveManager.Instance.Load("Slot");
            EngineLoop.RunFrame();

            Assert.IsType<KillUnitTaskObjective>(task.questTaskObjectives.Single());
            // The guard is found again by Id, because loading replaced the original object.
            ObjectFinder.FindObjectInScene<Unit>().Single(x => x.Id == guardId).Die();
            Assert.Equal(QuestTaskStatus.Completed, task.QuestTaskStatus);
            Assert.Equal(1, completions);
            // Errors must stay empty, so nothing logged during load or completion is tolerated.
            Assert.Equal("", Errors);
        }

        [Fact]
        public void StartLevel_FromASavedGame_TheComputerPlaysOnWithItsLoadedHero()
        {
            // The Menu scene, when loaded, makes its own SaveManager, the save menu view and a
            // loading screen, as the real menu scene holds them.
            SceneManager.RegisterScene("Menu", () =>
            {
                new GameObject("SaveManager").AddComponent<SaveManager>();
                MenuSetup.View<SaveMenuView>(_ => { });
                MenuSetup.LoadingScreen();
            });
            StartWorldScene();
            Unit saved = GameManager.Instance.players[0].GetUnits().Single();
            System.Guid heroId = saved.Id;
            Vector3 savedAt = saved.transform.position;
            SaveManager.Instance.Save("Slot");

            SceneManager.LoadScene("Menu");
            SaveMenuView.Instance.Load("Slot");
            // Loading from the menu spans frames. First the GameManager appears, then, one frame
            // later, it still reports not loaded.
            Assert.True(RunUntil(() => GameManager.Instance != null));
            EngineLoop.RunFrame();
            Assert.False(GameManager.Instance.IsLoaded);
            Assert.True(RunUntil(() => GameManager.Instance.IsLoaded));

            Player a = GameManager.Instance.players[0];
            Unit hero = a.GetUnits().Single();
            Assert.Equal(heroId, hero.Id);
            Assert.Same(a, TurnManager.Instance.GetCurrentPlayer());
            // After 300 frames the computer player has moved its loaded hero away from where it
            // was saved.
            EngineLoop.RunFrames(300);
            Assert.NotEqual(savedAt, hero.transform.position);
            Assert.Equal("", Errors);
        }

        [Fact]
        public void SaveIndex_ListsAndDeletesSaves()
        {
            StartWorldScene();
            SaveManager.Instance.Save("One");
            SaveManager.Instance.Save("Two");
            string path = SaveManager.Instance.gameSaves[0].savePath;

            // A name that matches no save is ignored without throwing. Delete is then given a save
            // path, not a name.
            SaveManager.Instance.Delete("not a save");
            SaveManager.Instance.Delete(path);

            Assert.False(File.Exists(path));
            Assert.Equal(new[] { "Two" }, SaveManager.Instance.gameSaves.Select(x => x.name));
            // A fresh SaveManager reads the index back from disk, so the deletion must have been
            // written there too.
            var restarted = new GameObject("Saves").AddComponent<SaveManager>();
            Assert.Equal(new[] { "Two" }, restarted.gameSaves.Select(x => x.name));
            // Loading the deleted "One" starts no load.
            SaveManager.Instance.Load("One");
            Assert.False(SaveManager.Instance.IsLoading());
        }

        [Fact]
        public void Campaign_CompletedLevelsPersistAndUnlock()
        {
            Campaign campaign = MakeCampaign();
            // Level 2 is locked until level 1, its one unlocking level, is completed.
            Assert.False(campaign.IsUnlocked(campaign.levels[1].levelData));
            campaign.CompleteLevel(campaign.levels[0].levelData);
            // Level 3 is not one of the campaign's levels, and Level makes a new asset each call.
            // The check after the reload therefore shows completion is kept by id, not by object.
            campaign.CompleteLevel(Level(3));

            // Reset clears the engine's objects, so the second campaign sees only what was
            // persisted.
            EngineLoop.Reset();
            Campaign reloaded = MakeCampaign();
            Assert.True(reloaded.levels[0].completed);
            Assert.True(reloaded.IsUnlocked(reloaded.levels[1].levelData));
            Assert.True(reloaded.IsUnlocked(Level(3)));
        }

        private static LevelData Level(int id)
        {
            LevelData level = TestWorld.Data<LevelData>("Level" + id);
            level.id = id;
            return level;
        }

        /// <summary>The campaign object as the menu scene holds it: level 2 needs level 1.</summary>
        private static Campaign MakeCampaign()
        {
            // The object stays inactive until levels is filled, so the Campaign's own code that
            // runs on activation already sees the list.
            var go = new GameObject("Campaign");
            go.SetActive(false);
            Campaign campaign = go.AddComponent<Campaign>();
            LevelData first = Level(1);
            campaign.levels = new List<CampaignLevel>
            {
                new CampaignLevel { levelData = first, unlockedByLevelData = new List<LevelData>() },
                new CampaignLevel { levelData = Level(2), unlockedByLevelData = new List<LevelData> { first } }
            };
            go.SetActive(true);
            return campaign;
        }
    }
}
