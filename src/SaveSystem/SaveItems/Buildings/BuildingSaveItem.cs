/*
 * Saves and restores a building's links to units. BuildingSaveItem is the component-side entry
 * point: Save fills a new BuildingSaveItemData, and Load passes the stored data along with a map
 * of already-loaded units keyed by id. The data class records the building data id and the ids of
 * three unit roles: base defender, defender and entrance unit. On load it resolves those ids
 * against the map and skips any id the map lacks. The one-argument Load throws, so callers must
 * use the overload that takes the unit map.
 */
using Game.World.Buildings;
using Game.World.Players.Units;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SaveSystem.SaveItems.Buildings
{
    public class BuildingSaveItem : BaseWorldObjectSaveItem
    {
        private Building _building;
        /// <summary>
        /// Looks up the Building component on first access and caches it, so later reads reuse the
        /// stored reference.
        /// </summary>
        public Building Building { get
            {
                if (_building == null)
                    _building = GetComponent<Building>();

                return _building;
            } }

        public override void Load(SaveItemData saveItemData)
        {
            // Restoring a building needs the unit map to resolve its unit links, so this overload
            // refuses to load.
            throw new Exception("Cant load building with this method");
        }
        public override void Load(SaveItemData saveItemData, Dictionary<Guid, Unit> units)
        {
            // Data of any other type is ignored without error.
            if (saveItemData is BuildingSaveItemData buildingSaveItemData)
                buildingSaveItemData.Load(Building, units);
        }

        public override SaveItemData Save()
        {
            BuildingSaveItemData buildingSaveItemData = new BuildingSaveItemData();
            buildingSaveItemData.Save(this, Building);
            return buildingSaveItemData;
        }
    }
    [Serializable]
    public class BuildingSaveItemData : BaseWorldObjectSaveItemData
    {
        public int buildingDataId;

        public Guid? baseDefendingUnitId;

        public Guid? defendingUnitId;

        public Guid? entrenceUnitId;

        public void Save(SaveItem saveItem, Building building)
        {
            Save(saveItem, building.BaseWorldObject);

            // Each id stays null when its unit is absent, so Load can tell a missing link from a
            // saved one.
            if (building.baseDefendingUnit != null)
                baseDefendingUnitId = building.baseDefendingUnit.Id;

            if(building.DefendingUnit != null)
                defendingUnitId = building.DefendingUnit.Id;

            if (building.EntranceUnit != null)
                entrenceUnitId = building.EntranceUnit.Id;

            this.buildingDataId = building.buildingData.id;
        }
        public void Load(Building building, Dictionary<Guid, Unit> units)
        {
            Load(building.BaseWorldObject, units);

            Unit unit;
            // The link is restored only when an id was saved and the map holds that unit;
            // otherwise the building keeps whatever base defender it already has.
            if (baseDefendingUnitId != null && units.TryGetValue(baseDefendingUnitId.Value, out unit))
            {
                if (building.baseDefendingUnit != null)
                {
                    // A different unit already in the slot is killed before it is replaced; when
                    // the ids match, the same unit is simply reassigned.
                    if (building.baseDefendingUnit.Id != baseDefendingUnitId)
                        building.baseDefendingUnit.Die();
                }

                building.baseDefendingUnit = unit;
                unit.isBaseDefendingUnit = true;

                // The base defender is deactivated while it is stationed in the building.
                building.baseDefendingUnit.gameObject.SetActive(false);
            }

            if (defendingUnitId != null && units.TryGetValue(defendingUnitId.Value, out unit))
            {
                building.DefendingUnit = unit;

                // The defending unit is also deactivated; the entrance unit below is left active.
                building.DefendingUnit.gameObject.SetActive(false);
            }

            if (entrenceUnitId != null && units.TryGetValue(entrenceUnitId.Value, out unit))
            {
                building.EntranceUnit = unit;
            }
        }

        public override GameObject Spawn(Dictionary<Guid, Unit> units)
        {
            // A plain building is not created from its save data, so this returns null.
            return null;
        }
    }
}
