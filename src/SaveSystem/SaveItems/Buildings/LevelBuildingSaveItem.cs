/*
 * Saves and restores a level building using only the single-entrance record state, with no fields
 * of its own. The save item finds its sibling LevelBuilding, writes a LevelBuildingSaveItemData in
 * Save and applies one in Load. The record's typed Save and Load only forward to the base record.
 * Spawn rebuilds a building from a saved record by looking up a prefab, cloning it and loading the
 * record onto the clone.
 */
namespace SaveSystem.SaveItems.Buildings
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Game.World.Buildings.LevelBuildings;
    using Game.World.Players.Units;
    using UnityEngine;

    public class LevelBuildingSaveItem : SingleEntranceBuildingSaveItem
    {
        /// <summary>
        /// Cached after the first GetComponent; re-fetched whenever it reads as null.
        /// </summary>
        private LevelBuilding _levelBuilding;
        public LevelBuilding LevelBuilding
        {
            get
            {
                if (_levelBuilding == null)
                {
                    _levelBuilding = GetComponent<LevelBuilding>();
                }

                return _levelBuilding;
            }
        }

        public override void Load(SaveItemData saveItemData, Dictionary<Guid, Unit> units)
        {
            // Any other record type leaves the building unchanged.
            if (saveItemData is LevelBuildingSaveItemData levelBuildingSaveItemData)
            {
                levelBuildingSaveItemData.Load(LevelBuilding, units);
            }
        }

        public override SaveItemData Save()
        {
            LevelBuildingSaveItemData levelBuildingSaveItemData = new LevelBuildingSaveItemData();
            levelBuildingSaveItemData.Save(this, LevelBuilding);
            return levelBuildingSaveItemData;
        }
    }

    [Serializable]
    public class LevelBuildingSaveItemData : SingleEntranceBuildingSaveItemData
    {
        public void Save(SaveItem saveItem, LevelBuilding building)
        {
            // Only forwards to the base record, since a level building adds no saved fields.
            base.Save(saveItem, building);
        }

        public void Load(LevelBuilding building, Dictionary<Guid, Unit> units)
        {
            base.Load(building, units);
        }

        public override GameObject Spawn(Dictionary<Guid, Unit> units)
        {
            // Looks up the prefab by buildingDataId and takes the first match; a missing match
            // spawns nothing.
            LevelBuilding prefab = MonoBehaviourSingleton<GameObjectManager>.Instance.levelBuildings.FirstOrDefault(x => x.buildingData.id == buildingDataId);
            if (prefab == null)
            {
                return null;
            }

            // The clone is parented under the save manager's buildings transform before it
            // receives the saved state.
            LevelBuilding levelBuilding = UnityEngine.Object.Instantiate(prefab, MonoBehaviourSingleton<SaveManager>.Instance.buildingsTransform);
            Load(levelBuilding, units);
            return levelBuilding.gameObject;
        }
    }
}
