/*
 * Converts a creature barracks building to and from a serializable record for saving and loading.
 * The component-side save item builds the record from its sibling building in Save and applies a
 * record back onto that building in Load. The record stores the base building state plus the unit
 * count and the building data id. Spawn rebuilds a building from a record alone: it finds the
 * prefab whose BuildingData id matches, clones it under the save manager's buildings transform and
 * runs the same Load path on the clone.
 */
namespace SaveSystem.SaveItems.Buildings
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Game.World.Buildings.CreatureBarracksBuildings;
    using Game.World.Players.Units;
    using UnityEngine;


    [Serializable]
    [RequireComponent(typeof(CreatureBarracksWorldBuilding))]
    public class CreatureBarracksWorldBuildingSaveItem : BuildingSaveItem
    {
        /// <summary>
        /// Filled on the first read of the property below. Unity's null check also treats a
        /// destroyed component as null, so a destroyed reference is fetched again.
        /// </summary>
        private CreatureBarracksWorldBuilding _creatureBarracksWorldBuilding;
        public CreatureBarracksWorldBuilding CreatureBarracksWorldBuilding
        {
            get
            {
                if (_creatureBarracksWorldBuilding == null)
                {
                    _creatureBarracksWorldBuilding = GetComponent<CreatureBarracksWorldBuilding>();
                }

                return _creatureBarracksWorldBuilding;
            }
        }

        /// <summary>
        /// Declared override, so a call through a base-class reference reaches this method.
        /// </summary>
        public override void Load(SaveItemData saveItemData, Dictionary<Guid, Unit> units)
        {
            // A record of any other type is skipped without error, and the building keeps its
            // current state.
            if (saveItemData is CreatureBarracksWorldBuildingSaveItemData creatureBarracksWorldBuildingSaveItemData)
            {
                creatureBarracksWorldBuildingSaveItemData.Load(CreatureBarracksWorldBuilding, units);
            }
        }

        public override SaveItemData Save()
        {
            CreatureBarracksWorldBuildingSaveItemData creatureBarracksWorldBuildingSaveItemData = new CreatureBarracksWorldBuildingSaveItemData();
            creatureBarracksWorldBuildingSaveItemData.Save(this, CreatureBarracksWorldBuilding);
            return creatureBarracksWorldBuildingSaveItemData;
        }
    }

    [Serializable]
    public class CreatureBarracksWorldBuildingSaveItemData : BuildingSaveItemData
    {
        public int unitsCount;
        public int creatureBarracksWorldBuildingDataId;

        public void Save(SaveItem saveItem, CreatureBarracksWorldBuilding building)
        {
            // The base fields are written first; unitsCount and the data id are added on top of
            // them.
            base.Save(saveItem, building);

            unitsCount = building.unitsCount;
            // Stored so that Spawn can find the same prefab again: a building whose
            // BuildingData.id is 7 saves 7, and Spawn later clones the first listed prefab with id
            // 7.
            creatureBarracksWorldBuildingDataId = building.BuildingData.id;
        }

        public void Load(CreatureBarracksWorldBuilding building, Dictionary<Guid, Unit> units)
        {
            base.Load(building, units);

            building.unitsCount = unitsCount;
        }

        public override GameObject Spawn(Dictionary<Guid, Unit> units)
        {
            // FirstOrDefault takes the first listed prefab with a matching id, so with duplicate
            // ids the earlier entry wins. No match gives null, and nothing is spawned.
            CreatureBarracksWorldBuilding creatureBarracksWorldBuilding = MonoBehaviourSingleton<GameObjectManager>.Instance.creatureBarracksWorldBuildings.FirstOrDefault(x => x.BuildingData.id == creatureBarracksWorldBuildingDataId);
            if (creatureBarracksWorldBuilding == null)
            {
                return null;
            }

            CreatureBarracksWorldBuilding newCreatureBarracksWorldBuilding =
                UnityEngine.Object.Instantiate(creatureBarracksWorldBuilding,
                MonoBehaviourSingleton<SaveManager>.Instance.buildingsTransform);

            // Resolves to the typed Load above, which restores base state and unitsCount onto the
            // clone rather than the prefab.
            Load(newCreatureBarracksWorldBuilding, units);

            return newCreatureBarracksWorldBuilding.gameObject;
        }
    }
}
