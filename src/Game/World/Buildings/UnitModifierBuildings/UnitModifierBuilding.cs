/*
 * Attaches a buff to a unit, once per unit until the inherited entry list is cleared, by
 * instantiating unitBuffPrefab under the unit and initialising it with that unit. Only Open grants
 * the buff. OpenBuilding forwards the active unit to the base class and grants nothing, for AI
 * players as well.
 */
using Game.Battle.BattleUnits.Modifiers;
using Game.World.Buildings.SingleEntranceBuildings;
using Game.World.GameManagers;
using Game.World.Players.Units;
using UnityEngine;
using Utils.Extensions;

namespace Game.World.Buildings.UnitModifierBuildings
{
    public class UnitModifierBuilding : SingleEntranceBuilding
    {
        private string _descriptionOverride;
        protected override bool CanSetOwner => false;

        public UnitBuff unitBuffPrefab;

        public override void Open(Unit unit)
        {
            if (WorldManager.ActiveUnit == null || unit.gameObject.GetInstanceID() !=
                WorldManager.ActiveUnit.gameObject.GetInstanceID())
            {
                return;
            }

            if (ValidUnit(unit))
            {
                Entered(unit);
                // Parenting to the unit's transform makes the buff follow the unit and be
                // destroyed along with it.
                Instantiate(unitBuffPrefab, unit.transform).Init(unit);
                _descriptionOverride = buildingData.description.Translate();
            }
            else
            {
                _descriptionOverride = buildingData.emptyDescription.Translate();
            }

            base.Open(unit);
        }

        protected override void OpenBuilding(Unit unit)
        {
            if (WorldManager.ActiveUnit == null || unit.gameObject.GetInstanceID() !=
                WorldManager.ActiveUnit.gameObject.GetInstanceID())
            {
                return;
            }

            base.OpenBuilding(unit);
        }

        public override string GetDescription()
        {
            return string.IsNullOrWhiteSpace(_descriptionOverride)
                ? buildingData.description.Translate()
                : _descriptionOverride;
        }
    }
}
