/*
 * Save component for units. It is a BaseWorldObjectSaveItem that works through the Unit component
 * and UnitSaveItemData. Besides the full Load, it offers LoadUnits, which restores only the
 * guardedBy link. That step needs only the guarding unit to be present in the dictionary.
 */
using System;
using System.Collections.Generic;
using Game.World.Items;
using Game.World.Items.Resources;
using Game.World.Players.Units;
using UnityEngine;

namespace SaveSystem.SaveItems
{
    [Serializable, RequireComponent(typeof(Unit))]
    public class UnitSaveItem : BaseWorldObjectSaveItem
    {
        private Unit _unit;

        public Unit Unit
        {
            get
            {
                if (_unit == null)
                {
                    _unit = GetComponent<Unit>();
                }

                return _unit;
            }
        }

        public override void Load(SaveItemData saveItemData, Dictionary<Guid, Unit> units)
        {
            // Data that is not UnitSaveItemData is ignored and nothing is restored.
            if (saveItemData is UnitSaveItemData data)
            {
                data.Load(Unit, units);
            }
        }

        public void LoadUnits(SaveItemData saveItemData, Dictionary<Guid, Unit> units)
        {
            if (saveItemData is UnitSaveItemData data)
            {
                // Applies the guard link to the unit's own BaseWorldObject, leaving position,
                // owner and the other fields as they are.
                data.LoadGuardedBy(Unit.BaseWorldObject, units);
            }
        }

        public override SaveItemData Save()
        {
            var saveItemData = new UnitSaveItemData();
            saveItemData.Save(this, Unit);

            return saveItemData;
        }
    }
}
