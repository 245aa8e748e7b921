/*
 * Defines the JSON shape of one world save and its turn-clock part. WorldSaveData groups the
 * scene, level, difficulty, one list per saved object type and a TurnSaveData. TurnSaveData copies
 * the TurnManager's current player index and calendar counters out on Save and writes them back on
 * Load.
 */
using System;
using Game.World.GameManagers;

namespace SaveSystem
{
    [Serializable]
    public class WorldSaveData
    {
        /// <summary>
        /// Set by SaveManager.Save to the world file's name without ".json".
        /// </summary>
        public string fileSaveName;
        public int levelDataId;
        public GameSelection.DifficultyType difficultyType;
        public string sceneName;
        public TurnSaveData turnSaveData;
        /// <summary>
        /// Lists read by LoadSaveItem or LoadRemoveSaveItem may be null, and a null list counts as
        /// empty.
        /// </summary>
        public System.Collections.Generic.List<SaveItems.ArtifactOnMapSaveItemData> artifacts;
        public System.Collections.Generic.List<SaveItems.ResourceOnMapSaveItemData> resources;
        public System.Collections.Generic.List<SaveItems.UnitSaveItemData> units;
        public System.Collections.Generic.List<SaveItems.Buildings.CastleSaveItemData> castles;
        public System.Collections.Generic.List<SaveItems.Buildings.CreatureBarracksWorldBuildingSaveItemData> creatureBarracksWorldBuilding;
        public System.Collections.Generic.List<SaveItems.Buildings.ExperienceBuildingSaveItemData> experienceBuildingSaveItem;
        public System.Collections.Generic.List<SaveItems.Buildings.LevelBuildingSaveItemData> levelBuildings;
        public System.Collections.Generic.List<SaveItems.Buildings.ManaRegenBuildingSaveItemData> manaRegenBuildings;
        public System.Collections.Generic.List<SaveItems.Buildings.MovementRegenBuildingSaveItemData> movementBuildings;
        public System.Collections.Generic.List<SaveItems.Buildings.SkillPointsBuildingSaveItemData> skillPointsBuildings;
        public System.Collections.Generic.List<SaveItems.Buildings.RewardBuildingSaveItemData> rewardBuildings;
        public System.Collections.Generic.List<SaveItems.Buildings.ResourceBuildingSaveItemData> resourceBuildings;
        public System.Collections.Generic.List<SaveItems.Buildings.RandomResourceBuildingSaveItemData> randomResourceBuildings;
        public System.Collections.Generic.List<SaveItems.PlayerSaveItemData> players;
        public System.Collections.Generic.List<SaveItems.RemoveSaveItemData> itemsToRemove;
    }
    
    /// <summary>
    /// The initializers set turn and every calendar counter to 1, and these values stay when the
    /// JSON lacks a field; currentPlayerIndex defaults to 0.
    /// </summary>
    [Serializable]
    public class TurnSaveData
    {
        public int currentPlayerIndex;
        public int turn = 1;
        public int day = 1;
        public int week = 1;
        public int month = 1;
        public int year = 1;

        /// <summary>
        /// SaveManager calls this right after creating the object, copying the TurnManager's values
        /// as they are at save time.
        /// </summary>
        public void Save()
        {
            currentPlayerIndex = MonoBehaviourSingleton<TurnManager>.Instance.currentPlayerIndex;
            turn = MonoBehaviourSingleton<TurnManager>.Instance.turn;
            day = MonoBehaviourSingleton<TurnManager>.Instance.day;
            week = MonoBehaviourSingleton<TurnManager>.Instance.week;
            month = MonoBehaviourSingleton<TurnManager>.Instance.month;
            year = MonoBehaviourSingleton<TurnManager>.Instance.year;
        }

        public void Load()
        {
            // The player is restored through SetPlayer rather than by assigning the index field.
            MonoBehaviourSingleton<TurnManager>.Instance.SetPlayer(currentPlayerIndex);
            MonoBehaviourSingleton<TurnManager>.Instance.turn = turn;
            MonoBehaviourSingleton<TurnManager>.Instance.day = day;
            MonoBehaviourSingleton<TurnManager>.Instance.week = week;
            MonoBehaviourSingleton<TurnManager>.Instance.month = month;
            MonoBehaviourSingleton<TurnManager>.Instance.year = year;
            // Called only after every counter is restored, so any date refresh it does uses the
            // loaded values.
            MonoBehaviourSingleton<TurnManager>.Instance.UpdateDate();
        }
    }
}
