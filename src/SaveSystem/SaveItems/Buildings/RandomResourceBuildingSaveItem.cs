/*
 * Saves and restores a random-resource building by recording which prefab it came from. The save
 * item, typed through the RewardBuilding property, writes a RandomResourceBuildingSaveItemData in
 * Save and applies one in Load. Unlike the buildingDataId-based types, Spawn picks the prefab by
 * prefabId, clones it under the buildings transform and restores only the base building state onto
 * the clone.
 */
namespace SaveSystem.SaveItems.Buildings
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Game.World.Buildings.RandomResourceBuildings;
    using Game.World.Players.Units;
    using UnityEngine;


    public class RandomResourceBuildingSaveItem : BuildingSaveItem
    {
        /// <summary>
        /// Cached on the first read of RewardBuilding; re-fetched with GetComponent whenever it
        /// reads as null.
        /// </summary>
        private RandomResourceBuilding _rewardBuilding;
        public RandomResourceBuilding RewardBuilding
        {
            get
            {
                if (_rewardBuilding == null)
                {
                    _rewardBuilding = GetComponent<RandomResourceBuilding>();
                }

                return _rewardBuilding;
            }
        }

        /// <summary>
        /// Overrides the base Load, so this typed Load is reached through a base save item reference
        /// too.
        /// </summary>
        public override void Load(SaveItemData saveItemData, Dictionary<Guid, Unit> units)
        {
            // A record of another type is ignored and nothing is loaded.
            if (saveItemData is RandomResourceBuildingSaveItemData randomResourceBuildingSaveItemData)
            {
                randomResourceBuildingSaveItemData.Load(RewardBuilding, units);
            }
        }

        public override SaveItemData Save()
        {
            RandomResourceBuildingSaveItemData randomResourceBuildingSaveItemData = new RandomResourceBuildingSaveItemData();
            randomResourceBuildingSaveItemData.Save(this, RewardBuilding);
            return randomResourceBuildingSaveItemData;
        }
    }

    [Serializable]
    public class RandomResourceBuildingSaveItemData : BuildingSaveItemData
    {
        /// <summary>
        /// Copy of the building's prefabId; Spawn compares it with each listed prefab's prefabId.
        /// </summary>
        public int rewardBuildingPrefabId;
        public bool isEmpty;

        public void Save(SaveItem saveItem, RandomResourceBuilding building)
        {
            base.Save(saveItem, building);
            rewardBuildingPrefabId = building.prefabId;
        }

        public void Load(RandomResourceBuilding building, Dictionary<Guid, Unit> units)
        {
            // Only base state is restored. The prefab id decides which prefab Spawn clones but is
            // not written back to the building.
            base.Load(building, units);
        }

        public override GameObject Spawn(Dictionary<Guid, Unit> units)
        {
            // Matches on prefabId rather than buildingDataId; with duplicate prefab ids, the first
            // listed prefab is used.
            RandomResourceBuilding randomResourcePrefab = MonoBehaviourSingleton<GameObjectManager>.Instance.randomResourceBuildings.FirstOrDefault(x => x.prefabId == rewardBuildingPrefabId);
            if (randomResourcePrefab == null)
            {
                return null;
            }

            RandomResourceBuilding randomResourceBuilding = UnityEngine.Object.Instantiate(randomResourcePrefab, MonoBehaviourSingleton<SaveManager>.Instance.buildingsTransform);

            // Calls the typed Load above on the clone, so only the base fields are applied.
            Load(randomResourceBuilding, units);

            return randomResourceBuilding.gameObject;
        }
    }
}
