/*
 * Restores a unit's movement points through its turnBasedNavAgent, once per unit until the
 * inherited entry list is cleared. Open handles only the active unit, records the entry and sets
 * the translated description. If the unit was already served or has no hero, Open sets the empty
 * description instead. OpenBuilding repeats the refresh only for units of AI players.
 */
using Game.World.Buildings.SingleEntranceBuildings;
using Game.World.GameManagers;
using Game.World.Players.Units;
using UnityEngine;
using Utils.Extensions;

namespace Game.World.Buildings.MovementRegenBuildings
{
    public class MovementRegenBuilding : SingleEntranceBuilding
    {
        private string _descriptionOverride;

        protected override bool CanSetOwner => false;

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
                unit.turnBasedNavAgent.RefreshMovementPoints();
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
            
            // ValidUnit must run before Entered, because entering adds the unit and makes later
            // checks for it fail.
            if (!ValidUnit(unit) || !unit.Player.playerData.isAi)
            {
                return;
            }
            
            Entered(unit);
            unit.turnBasedNavAgent.RefreshMovementPoints();
        }

        public override string GetDescription()
        {
            return string.IsNullOrWhiteSpace(_descriptionOverride) ? buildingData.description.Translate() : _descriptionOverride;
        }
    }
}
