/*
 * Stores the shared state of buildings that track which units have entered them: the entered
 * units' ids and the clearOnWeekEnd flag. Units are written as Guid ids rather than references,
 * and Load turns them back into live Unit objects through the id dictionary passed in. The
 * abstract save item finds its sibling SingleEntranceBuilding and, unless a subclass overrides it,
 * saves and loads this base record. Subclass records call these Save and Load methods through base
 * to get the same handling.
 */
namespace SaveSystem.SaveItems.Buildings
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Game.World.Buildings.SingleEntranceBuildings;
    using Game.World.Players.Units;
    using UnityEngine;

    public abstract class SingleEntranceBuildingSaveItem : BuildingSaveItem
    {
        /// <summary>
        /// Cached from GetComponent on first read; looked up again whenever it reads as null.
        /// </summary>
        private SingleEntranceBuilding _singleEntranceBuilding;
        public SingleEntranceBuilding SingleEntranceBuilding
        {
            get
            {
                if (_singleEntranceBuilding == null)
                {
                    _singleEntranceBuilding = GetComponent<SingleEntranceBuilding>();
                }

                return _singleEntranceBuilding;
            }
        }

        public override void Load(SaveItemData saveItemData, Dictionary<Guid, Unit> units)
        {
            // A subclass record also passes this check, but only the base fields are loaded
            // through this path.
            if (saveItemData is SingleEntranceBuildingSaveItemData singleEntranceBuildingSaveItemData)
            {
                singleEntranceBuildingSaveItemData.Load(SingleEntranceBuilding, units);
            }
        }

        public override SaveItemData Save()
        {
            SingleEntranceBuildingSaveItemData singleEntranceBuildingSaveItemData = new SingleEntranceBuildingSaveItemData();
            singleEntranceBuildingSaveItemData.Save(this, SingleEntranceBuilding);
            return singleEntranceBuildingSaveItemData;
        }
    }

    [Serializable]
    public class SingleEntranceBuildingSaveItemData : BuildingSaveItemData
    {
        public List<Guid> unitsEnteredIds;
        public bool clearOnWeekEnd;

        public void Save(SaveItem saveItem, SingleEntranceBuilding building)
        {
            base.Save(saveItem, building);

            // Null entries are dropped before the ids are read: entered units [A, null, B] save as
            // ids [A, B].
            unitsEnteredIds = building.unitsEntered.Where(x => x != null).Select(x => x.Id).ToList();
            clearOnWeekEnd = building.clearOnWeekEnd;
        }

        public void Load(SingleEntranceBuilding building, Dictionary<Guid, Unit> units)
        {
            base.Load(building, units);

            building.clearOnWeekEnd = clearOnWeekEnd;
            // A new list replaces the current one, so units entered before the load are cleared
            // rather than merged.
            building.unitsEntered = new List<Unit>();

            foreach (Guid guid in unitsEnteredIds)
            {
                // Ids with no unit in the dictionary are dropped. Saved [A, B, C] with only A and
                // C present gives [A, C], in saved order.
                if (units.TryGetValue(guid, out Unit unit))
                {
                    building.unitsEntered.Add(unit);
                }
            }
        }
    }
}
