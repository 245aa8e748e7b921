/*
 * Saves and restores a movement regeneration building with no fields beyond the single-entrance
 * record. The save item finds its sibling MovementRegenBuilding, creates a
 * MovementRegenBuildingSaveItemData in Save and applies one in Load. The record's own Save and
 * Load only call into the base record. Spawn clones the first movementBuildings prefab matching
 * the saved buildingDataId and loads the record onto that clone.
 */
namespace SaveSystem.SaveItems.Buildings
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Game.World.Buildings.LevelBuildings;
    using Game.World.Buildings.MovementRegenBuildings;
    using Game.World.Players.Units;
    using UnityEngine;

    public class MovementRegenBuildingSaveItem : SingleEntranceBuildingSaveItem
    {
        /// <summary>
        /// Set by GetComponent on first read and reused after that; a null value, including a
        /// destroyed component, causes another lookup.
        /// </summary>
        private MovementRegenBuilding _movementRegenBuilding;
        public MovementRegenBuilding MovementRegenBuilding
        {
            get
            {
                if (_movementRegenBuilding == null)
                {
                    _movementRegenBuilding = GetComponent<MovementRegenBuilding>();
                }

                return _movementRegenBuilding;
            }
        }

        public override void Load(SaveItemData saveItemData, Dictionary<Guid, Unit> units)
        {
            // Only a MovementRegenBuildingSaveItemData is applied; any other record is dropped
            // without effect.
            if (saveItemData is MovementRegenBuildingSaveItemData movementRegenBuildingSaveItemData)
            {
                movementRegenBuildingSaveItemData.Load(MovementRegenBuilding, units);
            }
        }

        public override SaveItemData Save()
        {
            MovementRegenBuildingSaveItemData levelBuildingSaveItemData = new MovementRegenBuildingSaveItemData();
            levelBuildingSaveItemData.Save(this, MovementRegenBuilding);
            return levelBuildingSaveItemData;
        }
    }

    [Serializable]
    public class MovementRegenBuildingSaveItemData : SingleEntranceBuildingSaveItemData
    {
        public void Save(SaveItem saveItem, LevelBuilding building)
        {
            base.Save(saveItem, building);
        }

        public void Load(MovementRegenBuilding building, Dictionary<Guid, Unit> units)
        {
            // Restores only the base record state; this type has no fields of its own to write
            // back.
            base.Load(building, units);
        }

        public override GameObject Spawn(Dictionary<Guid, Unit> units)
        {
            // Takes the first movementBuildings entry with a matching buildingDataId; a missing
            // prefab spawns nothing.
            MovementRegenBuilding prefab = MonoBehaviourSingleton<GameObjectManager>.Instance.movementBuildings.FirstOrDefault(x => x.buildingData.id == buildingDataId);
            if (prefab == null)
            {
                return null;
            }
            // Instantiate with an explicit type argument returns the MovementRegenBuilding
            // component of the new clone, which Load then receives.
            MovementRegenBuilding movementBuilding = UnityEngine.Object.Instantiate<MovementRegenBuilding>(prefab, MonoBehaviourSingleton<SaveManager>.Instance.buildingsTransform);
            Load(movementBuilding, units);
            return movementBuilding.gameObject;
        }
    }
}
