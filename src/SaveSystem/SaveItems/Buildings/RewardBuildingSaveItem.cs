/*
 * Saves and restores a reward building, including whether its reward is used up. The save item
 * writes a RewardBuildingSaveItemData from its sibling RewardBuilding in Save and applies one back
 * in Load. The record keeps the prefab id and the isEmpty flag. Spawn clones the prefab with the
 * saved prefabId and then restores both the base state and isEmpty on the clone.
 */
namespace SaveSystem.SaveItems.Buildings
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Game.World.Buildings.RewardBuildings;
    using Game.World.Players.Units;
    using UnityEngine;


    public class RewardBuildingSaveItem : BuildingSaveItem
    {
        /// <summary>
        /// Looked up once by GetComponent and cached; a null value triggers the lookup again.
        /// </summary>
        private RewardBuilding _rewardBuilding;
        public RewardBuilding RewardBuilding
        {
            get
            {
                if (_rewardBuilding == null)
                {
                    _rewardBuilding = GetComponent<RewardBuilding>();
                }

                return _rewardBuilding;
            }
        }

        public override void Load(SaveItemData saveItemData, Dictionary<Guid, Unit> units)
        {
            // Records of another type are skipped, leaving the building as it is.
            if (saveItemData is RewardBuildingSaveItemData rewardBuildingSaveItemData)
            {
                rewardBuildingSaveItemData.Load(RewardBuilding, units);
            }
        }

        public override SaveItemData Save()
        {
            RewardBuildingSaveItemData rewardBuildingSaveItemData = new RewardBuildingSaveItemData();
            rewardBuildingSaveItemData.Save(this, RewardBuilding);
            return rewardBuildingSaveItemData;
        }
    }

    [Serializable]
    public class RewardBuildingSaveItemData : BuildingSaveItemData
    {
        public int rewardBuildingPrefabId;
        public bool isEmpty;

        public void Save(SaveItem saveItem, RewardBuilding building)
        {
            base.Save(saveItem, building);
            rewardBuildingPrefabId = building.prefabId;
            // Captures the flag at save time, so a building saved as empty is recreated empty.
            isEmpty = building.isEmpty;
        }

        public void Load(RewardBuilding building, Dictionary<Guid, Unit> units)
        {
            base.Load(building, units);
            // Set after the base load, so the saved flag is what remains on the building when Load
            // returns.
            building.isEmpty = isEmpty;
        }

        public override GameObject Spawn(Dictionary<Guid, Unit> units)
        {
            // Keyed on prefabId; the first matching entry in rewardBuildings is used, and no match
            // means nothing is spawned.
            RewardBuilding prefab = MonoBehaviourSingleton<GameObjectManager>.Instance.rewardBuildings.FirstOrDefault(x => x.prefabId == rewardBuildingPrefabId);
            if (prefab == null)
            {
                return null;
            }

            RewardBuilding rewardBuilding = UnityEngine.Object.Instantiate(prefab, MonoBehaviourSingleton<SaveManager>.Instance.buildingsTransform);

            Load(rewardBuilding, units);

            return rewardBuilding.gameObject;
        }
    }
}
