/*
 * Keeps an index of saves in gameSaves.json and writes each world save as its own JSON file in a
 * Saves folder. Saving asks every SaveItem type in the scene for its data and bundles the lists
 * into one WorldSaveData. Loading switches scene first when needed; otherwise it destroys the
 * scene's saved objects and respawns them from the data. Units come first so that later items can
 * find units by Guid, then buildings, removals, players, player order and turn state. The
 * isLoading flag is raised for the whole load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game;
using Game.World;
using Game.World.Buildings;
using Game.World.Buildings.Castles;
using Game.World.GameManagers;
using Game.World.Players;
using Game.World.Players.Units;
using GameSelection;
using Music;
using Newtonsoft.Json;
using SaveSystem.SaveItems;
using SaveSystem.SaveItems.Buildings;
using UI.Menu;
using UnityEngine;
using UnityEngine.SceneManagement;
using Utils;

namespace SaveSystem
{
    public class SaveManager : MonoBehaviourSingleton<SaveManager>
    {
        /// <summary>
        /// Parent under which ArtifactOnMapSaveItemData.Spawn places new artifacts.
        /// </summary>
        public Transform artifactParentTransform;
        public Transform resourceParentTransform;
        public Transform buildingsTransform;
        /// <summary>
        /// In-memory save index; Save and Delete rewrite the index file after changing it.
        /// </summary>
        public List<GameSaveData> gameSaves;


        /// <summary>
        /// Set at the start of Load(WorldSaveData) and cleared at its end; when a scene change is
        /// needed first, that call returns with it still true.
        /// </summary>
        private bool isLoading;
        public bool IsLoading() => isLoading;

        protected override void Awake()
        {
            base.Awake();
            // Without an index file the list starts empty.
            if (System.IO.File.Exists(GetGameSavesPath()))
            {
                var jsonString = System.IO.File.ReadAllText(GetGameSavesPath());
                gameSaves = JsonConvert.DeserializeObject<List<GameSaveData>>(jsonString);
            }

            // Also covers an index file whose content deserializes to null.
            gameSaves ??= new List<GameSaveData>();
        }

        /// <summary>
        /// The index of all saves, kept apart from the per-save world files.
        /// </summary>
        private string GetGameSavesPath() => System.IO.Path.Combine(Application.persistentDataPath, "gameSaves.json");

        private string GetWorldSavesPath(string saveName)
        {
            var savesPath = System.IO.Path.Combine(Application.persistentDataPath, "Saves");
            // Creates the Saves folder on demand, so callers can write to the returned path at
            // once.
            if (!System.IO.Directory.Exists(savesPath)) System.IO.Directory.CreateDirectory(savesPath);
            // For example, "QuickSave2" gives Saves/QuickSave2.json under the persistent data
            // path.
            return System.IO.Path.Combine(savesPath, saveName + ".json");
        }

        /// <summary>
        /// Autosaves and quick saves reuse fixed names; repeats get numbered files instead of
        /// replacing earlier ones.
        /// </summary>
        public void AutoSave() => Save("AutoSave", true);
        public void Save() => Save("QuickSave");
        public void Save(string saveName) => Save(saveName, false);

        /// <summary>
        /// Only paths recorded in the index are deleted; an unknown path leaves both the index and
        /// disk untouched. The index file is rewritten, so the removal persists.
        /// </summary>
        public void Delete(string savePath)
        {
            // Matched on the full path, which Save stores exactly as it wrote it.
            var gameSave = gameSaves.FirstOrDefault(x => x.savePath == savePath);

            if (gameSave != null)
            {
                gameSaves.Remove(gameSave);
                System.IO.File.Delete(savePath);
                WriteGameSaves();
            }
        }
        
        /// <summary>
        /// Builds a snapshot of the scene, writes it to its own file, and only then records it in
        /// the index.
        /// </summary>
        public void Save(string saveName, bool autoSave)
        {
            // Stored so that Load can switch to this scene before applying the data.
            var currentScene = SceneManager.GetActiveScene().name;

            // Each list holds the Save output of every object of that SaveItem type now in the
            // scene.
            var worldSaveData = new WorldSaveData
            {
                difficultyType = MonoBehaviourSingleton<GameManager>.Instance.difficultyType,
                levelDataId = MonoBehaviourSingleton<GameManager>.Instance.levelData.id,
                sceneName = currentScene,
                turnSaveData = new TurnSaveData(),
                artifacts = GetSaveData<ArtifactOnMapSaveItem, ArtifactOnMapSaveItemData>(),
                resources = GetSaveData<ResourceOnMapSaveItem, ResourceOnMapSaveItemData>(),
                units = GetSaveData<UnitSaveItem, UnitSaveItemData>(),
                castles = GetSaveData<CastleSaveItem, CastleSaveItemData>(),
                creatureBarracksWorldBuilding = GetSaveData<CreatureBarracksWorldBuildingSaveItem, CreatureBarracksWorldBuildingSaveItemData>(),
                levelBuildings = GetSaveData<LevelBuildingSaveItem, LevelBuildingSaveItemData>(),
                experienceBuildingSaveItem = GetSaveData<ExperienceBuildingSaveItem, ExperienceBuildingSaveItemData>(),
                manaRegenBuildings = GetSaveData<ManaRegenBuildingSaveItem, ManaRegenBuildingSaveItemData>(),
                movementBuildings = GetSaveData<MovementRegenBuildingSaveItem, MovementRegenBuildingSaveItemData>(),
                skillPointsBuildings = GetSaveData<SkillPointsBuildingSaveItem, SkillPointsBuildingSaveItemData>(),
                rewardBuildings = GetSaveData<RewardBuildingSaveItem, RewardBuildingSaveItemData>(),
                resourceBuildings = GetSaveData<ResourceBuildingSaveItem, ResourceBuildingSaveItemData>(),
                randomResourceBuildings = GetSaveData<RandomResourceBuildingSaveItem, RandomResourceBuildingSaveItemData>(),
                players = GetSaveData<PlayerSaveItem, PlayerSaveItemData>(),
                itemsToRemove = GetSaveData<RemoveSaveItem, RemoveSaveItemData>()
            };

            // Created with default values above and filled from the TurnManager here.
            worldSaveData.turnSaveData.Save();
            
            var number = 0;
            var fileName = saveName;
            
            // Names compare case-insensitively: with "QuickSave" (number 0) and "quicksave"
            // (number 1) indexed, the next save gets number 2 and file "QuickSave2", while the
            // first save of a name keeps number 0 and no suffix.
            var gameSavesWithName = gameSaves.Where(x => string.Equals(x.name, saveName, StringComparison.OrdinalIgnoreCase))
                .ToList();
            
            if (gameSavesWithName.Any()) {
                number = gameSavesWithName.Max(x => x.number) + 1;
                fileName += number.ToString();
            }
            
            // The world file records the file name it was saved under.
            worldSaveData.fileSaveName = fileName;
            
            var path = GetWorldSavesPath(fileName);
            var jsonString = JsonConvert.SerializeObject(worldSaveData, Formatting.Indented);
            System.IO.File.WriteAllText(path, jsonString);
            
            Debug.Log("Saved " + path);
            
            // saveTime is local time from DateTime.Now.
            gameSaves.Add(new GameSaveData
            {
                autoSave = autoSave,
                saveTime = DateTime.Now,
                name = saveName,
                fileSaveName =  fileName,
                savePath = path,
                number = number,
                levelDataId = MonoBehaviourSingleton<GameManager>.Instance.levelData.id
            });

            // Persisted after adding the entry, so the new save is still listed on the next
            // launch.
            WriteGameSaves();
        }

        /// <summary>Rewrites the save index with the saves listed now.</summary>
        private void WriteGameSaves() => System.IO.File.WriteAllText(GetGameSavesPath(), JsonConvert.SerializeObject(gameSaves, Formatting.Indented));

        /// <summary>
        /// The cast throws InvalidCastException if a TSaveItem's Save returns some other data type.
        /// </summary>
        private List<TSaveItemData> GetSaveData<TSaveItem, TSaveItemData>()
            where TSaveItem : SaveItem
            where TSaveItemData : SaveItemData =>
            ObjectFinder.FindObjectInScene<TSaveItem>()
                .Select(x => (TSaveItemData)x.Save())
                .ToList();

        /// <summary>
        /// saveName is a file name without extension, as kept in fileSaveName; blank names and
        /// missing files return without loading anything.
        /// </summary>
        public void Load(string saveName)
        {
            if (string.IsNullOrWhiteSpace(saveName))
            {
                return;
            }

            var path = GetWorldSavesPath(saveName);
            if (!System.IO.File.Exists(path))
            {
                return;
            }
            var jObject = System.IO.File.ReadAllText(path);

            Load(JsonConvert.DeserializeObject<WorldSaveData>(jObject));
        }

        /// <summary>
        /// Order matters: units are spawned first so that the Id-to-Unit dictionary exists for
        /// everything else, players are bound after all spawning and removals, and turn state is
        /// restored last.
        /// </summary>
        public void Load(WorldSaveData worldSaveData)
        {
            isLoading = true;

            // Another scene is needed, so the data goes to LoadSceneView and this call returns
            // with isLoading still set.
            if (SceneManager.GetActiveScene().name != worldSaveData.sceneName)
            {
                MonoBehaviourSingleton<LoadSceneView>.Instance.Load(worldSaveData.sceneName, worldSaveData);
                return;
            }

            StopAudio();

            // Units spawn without the dictionary, since it can only be built once they exist.
            LoadSaveItem<UnitSaveItem, UnitSaveItemData>(worldSaveData.units);
            // Maps each live Unit's Id to the Unit; ToDictionary throws on duplicate Ids.
            var units = ObjectFinder.FindObjectInScene<Unit>()
                .ToDictionary(x => x.Id, x => x);

            var unitSaveItemDats = ObjectFinder.FindObjectInScene<UnitSaveItem>();

            // Second pass now that every unit exists and the dictionary is complete; saved units
            // with no matching UnitSaveItem in the scene are skipped.
            foreach (var item in worldSaveData.units)
            {
                var unit = unitSaveItemDats.FirstOrDefault(x => x.id == item.id);
                if (unit != null) unit.LoadUnits(item, units);
            }


            // The other types get the dictionary so their data can resolve units by Guid.
            LoadSaveItem<ArtifactOnMapSaveItem, ArtifactOnMapSaveItemData>(worldSaveData.artifacts, units);

            LoadSaveItem<ResourceOnMapSaveItem, ResourceOnMapSaveItemData>(worldSaveData.resources, units);

            LoadSaveItem<CastleSaveItem, CastleSaveItemData>(worldSaveData.castles, units);

            LoadSaveItem<ExperienceBuildingSaveItem, ExperienceBuildingSaveItemData>(worldSaveData.experienceBuildingSaveItem, units);

            LoadSaveItem<CreatureBarracksWorldBuildingSaveItem, CreatureBarracksWorldBuildingSaveItemData>(worldSaveData.creatureBarracksWorldBuilding, units);
            
            LoadSaveItem<LevelBuildingSaveItem, LevelBuildingSaveItemData>(worldSaveData.levelBuildings, units);

            LoadSaveItem<ManaRegenBuildingSaveItem, ManaRegenBuildingSaveItemData>(worldSaveData.manaRegenBuildings, units);

            LoadSaveItem<MovementRegenBuildingSaveItem, MovementRegenBuildingSaveItemData>(worldSaveData.movementBuildings, units);

            LoadSaveItem<SkillPointsBuildingSaveItem, SkillPointsBuildingSaveItemData>(worldSaveData.skillPointsBuildings, units);

            LoadSaveItem<RewardBuildingSaveItem, RewardBuildingSaveItemData>(worldSaveData.rewardBuildings, units);
            
            LoadSaveItem<ResourceBuildingSaveItem, ResourceBuildingSaveItemData>(worldSaveData.resourceBuildings, units);

            LoadSaveItem<RandomResourceBuildingSaveItem, RandomResourceBuildingSaveItemData>(worldSaveData.randomResourceBuildings, units);
            
            // Runs after spawning; it only destroys RemoveSaveItem objects whose id is missing
            // from the saved list.
            LoadRemoveSaveItem(worldSaveData.itemsToRemove);

            // Collected after all spawning and removals, so players are bound to the final set of
            // world objects.
            var levelItems = ObjectFinder.FindObjectInScene<BaseWorldObject>();
            var playerDatas = ObjectFinder.FindObjectInScene<PlayerSaveItem>();
            foreach (var playerSaveItemData in worldSaveData.players)
            {
                // Players are matched by order, not by id; saved players without a matching scene
                // player are skipped.
                var playerSaveItem = playerDatas.FirstOrDefault(x => x.Player.order == playerSaveItemData.order);
                if (playerSaveItem != null)
                {
                    playerSaveItem.Load(playerSaveItemData, levelItems);
                }
            }

            // Drops null entries and puts human players before AI players, each group sorted by
            // order: humans with order 2 and 0 plus an AI with order 1 become 0, 2, then the AI.
            MonoBehaviourSingleton<GameManager>.Instance.players = MonoBehaviourSingleton<GameManager>.Instance.players
                .Where(x => x != null)
                .OrderBy(x => x.playerData.isAi ? 1 : 0)
                .ThenBy(x => x.order)
                .ToList();

            // Turn state is restored only after the player list is final.
            worldSaveData.turnSaveData.Load();

            isLoading = false;
        }

        private void StopAudio()
        {
            // Stops every InstanceAudioMixer in the scene before objects are replaced.
            var audioMixers = ObjectFinder.FindObjectInScene<InstanceAudioMixer>();
            foreach (var audioMixer in audioMixers)
            {
                audioMixer.Stop();
            }
        }

        /// <summary>
        /// The saved list names the ids to keep; every scene RemoveSaveItem whose id is not listed
        /// is destroyed, so a null or empty list destroys all of them.
        /// </summary>
        private void LoadRemoveSaveItem(IReadOnlyCollection<RemoveSaveItemData> items)
        {
            items ??= new List<RemoveSaveItemData>();

            foreach (var saveItem in ObjectFinder
                         .FindObjectInScene<RemoveSaveItem>()
                         .Where(saveItem => items.All(x => x.id != saveItem.id)))
            {
                // DestroyImmediate removes the object at once, so later FindObjectInScene calls in
                // the same load no longer see it.
                DestroyImmediate(saveItem.gameObject);
            }
        }

        /// <summary>
        /// Clears every scene object of TSaveItem, then spawns one object per saved entry; units
        /// defaults to null, which is what the unit pass passes.
        /// </summary>
        private void LoadSaveItem<TSaveItem, TSaveItemData>(IReadOnlyCollection<TSaveItemData> items, Dictionary<Guid, Unit> units = null)
            where TSaveItem : SaveItem
            where TSaveItemData : SaveItemData
        {
            // A list missing from the JSON deserializes as null and counts as empty, so that
            // type's objects are only removed.
            items ??= new List<TSaveItemData>();

            foreach (var item in ObjectFinder.FindObjectInScene<TSaveItem>())
            {
                switch (item)
                {
                    // Castles and units are torn down through their own Destroy instead of
                    // DestroyImmediate.
                    case CastleSaveItem cs:
                        cs.Castle.Destroy();
                        continue;
                    case UnitSaveItem us:
                        us.Unit.Destroy();
                        continue;
                }
                DestroyImmediate(item.gameObject);
            }

            foreach (var item in items)
            {
                switch (item)
                {
                        // A spawned castle that has a Castle component is flagged as loaded.
                        case CastleSaveItemData castleSaveItemData:
                            var spawnedCastle = castleSaveItemData.Spawn(units);
                            if (spawnedCastle != null)
                            {
                                var castle = spawnedCastle.GetComponent<Castle>();
                                if (castle != null)
                                {
                                    castle.loaded = true;
                                }
                            }
                            continue;
                        case ExperienceBuildingSaveItemData experienceBuildingSaveItem:
                            experienceBuildingSaveItem.Spawn(units);
                            continue;
                        case CreatureBarracksWorldBuildingSaveItemData creatureBarracksWorldBuildingSaveItemData:
                            creatureBarracksWorldBuildingSaveItemData.Spawn(units);
                            continue;
                        case LevelBuildingSaveItemData levelBuildingSaveItemData:
                            levelBuildingSaveItemData.Spawn(units);
                            continue;
                        case ManaRegenBuildingSaveItemData manaRegenBuildingSaveItemData:
                            manaRegenBuildingSaveItemData.Spawn(units);
                            continue;
                        case MovementRegenBuildingSaveItemData movementRegenBuildingSaveItemData:
                            movementRegenBuildingSaveItemData.Spawn(units);
                            continue;
                        case SkillPointsBuildingSaveItemData skillPointsBuildingSaveItemData:
                            skillPointsBuildingSaveItemData.Spawn(units);
                            continue;
                        case RewardBuildingSaveItemData rewardBuildingSaveItemData:
                            rewardBuildingSaveItemData.Spawn(units);
                            continue;
                        case ResourceBuildingSaveItemData resourceBuildingSaveItemData:
                            resourceBuildingSaveItemData.Spawn(units);
                            continue;
                        case RandomResourceBuildingSaveItemData randomResourceBuildingSaveItemData:
                            randomResourceBuildingSaveItemData.Spawn(units);
                            continue;
                }
                // Other data types, such as artifacts, spawn through SaveItemData.Spawn.
                item.Spawn(units);
            }
        }
    }
}
