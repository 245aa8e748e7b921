/*
 * Saves and restores a resource building by remembering which prefab it was built from. The save
 * item writes a ResourceBuildingSaveItemData from its sibling ResourceBuilding in Save and can
 * apply one back in Load. Spawn finds the prefab with the recorded prefabId, clones it under the
 * save manager's buildings transform and restores the base building state onto the clone.
 */
namespace SaveSystem.SaveItems.Buildings
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Game.World.Buildings.ResourceBuildings;
    using Game.World.Players.Units;
    using UnityEngine;


    public class ResourceBuildingSaveItem : BuildingSaveItem
    {
        /// <summary>
        /// Filled from GetComponent on first use and reused while it stays non-null.
        /// </summary>
        private ResourceBuilding _rewardBuilding;
        public ResourceBuilding RewardBuilding
        {
            get
            {
                if (_rewardBuilding == null)
                {
                    _rewardBuilding = GetComponent<ResourceBuilding>();
                }

                return _rewardBuilding;
            }
        }

        /// <summary>
        /// Declared virtual rather than override, so it hides the inherited Load: only calls made
        /// through a ResourceBuildingSaveItem-typed reference, or a subclass override of it, reach
        /// this body.
        /// </summary>
        public virtual void Load(SaveItemData saveItemData, Dictionary<Guid, Unit> units)
        {
            if (saveItemData is ResourceBuildingSaveItemData resourceBuildingSaveItemData)
            {
                resourceBuildingSaveItemData.Load(RewardBuilding, units);
            }
        }

        public override SaveItemData Save()
        {
            ResourceBuildingSaveItemData resourceBuildingSaveItemData = new ResourceBuildingSaveItemData();
            resourceBuildingSaveItemData.Save(this, RewardBuilding);
            return resourceBuildingSaveItemData;
        }
    }

    [Serializable]
    public class ResourceBuildingSaveItemData : BuildingSaveItemData
    {
        /// <summary>
        /// Holds the building's prefabId at save time; Spawn uses it as the lookup key.
        /// </summary>
        public int resourceBuildingPrefabId;
        public bool isEmpty;

        public void Save(SaveItem saveItem, ResourceBuilding building)
        {
            base.Save(saveItem, building);
            resourceBuildingPrefabId = building.prefabId;
        }

        public void Load(ResourceBuilding building, Dictionary<Guid, Unit> units)
        {
            // Applies only the base building fields; the prefab id is not written back.
            base.Load(building, units);
        }

        public override GameObject Spawn(Dictionary<Guid, Unit> units)
        {
            // The first listed prefab whose prefabId matches is used; with no match, Spawn returns
            // null.
            ResourceBuilding prefab = MonoBehaviourSingleton<GameObjectManager>.Instance.resourceBuildings.FirstOrDefault(x => x.prefabId == resourceBuildingPrefabId);
            if (prefab == null)
            {
                return null;
            }

            ResourceBuilding resourceBuilding = UnityEngine.Object.Instantiate(prefab, MonoBehaviourSingleton<SaveManager>.Instance.buildingsTransform);

            Load(resourceBuilding, units);

            // The spawned object is returned, not the prefab.
            return resourceBuilding.gameObject;
        }
    }
}
