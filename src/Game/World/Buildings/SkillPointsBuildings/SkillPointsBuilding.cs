/*
 * Adds skillPointsToAdd to a unit's skill tree, once per unit until the inherited entry list is
 * cleared. ValidUnit extends the base check with a non-null skillTree, so units without one get
 * the empty description in Open and nothing in OpenBuilding. Open grants to the active unit and
 * writes the amount into the {skillPoints} placeholder. OpenBuilding grants only to AI players,
 * after the base call.
 */
using Game.World.Buildings.SingleEntranceBuildings;
using Game.World.GameManagers;
using Game.World.Players.Units;
using UnityEngine;
using Utils.Extensions;

namespace Game.World.Buildings.SkillPointsBuildings
{
    public class SkillPointsBuilding : SingleEntranceBuilding
    {
        /// <summary>
        /// Serialized amount; if it is left unset in the inspector it is 0, and the visit is still
        /// recorded as used.
        /// </summary>
        [SerializeField] private int skillPointsToAdd;
        private string _descriptionOverride;

        protected override bool CanSetOwner => false;

        public override void Open(Unit unit)
        {
            if (WorldManager.ActiveUnit == null || unit.gameObject.GetInstanceID() !=
                WorldManager.ActiveUnit.gameObject.GetInstanceID())
            {
                return;
            }

            if (ValidUnit(unit) && unit.hero && unit.skillTree != null)
            {
                Entered(unit);
                unit.skillTree.skillPoints += skillPointsToAdd;
                // The placeholder gets the configured amount, so a value of 3 yields the text with
                // 3 in it.
                _descriptionOverride = buildingData.description.Translate().Replace("{skillPoints}", skillPointsToAdd.ToString());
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
            
            if (!ValidUnit(unit) || !unit.Player.playerData.isAi)
            {
                return;
            }
            
            Entered(unit);
            unit.skillTree.skillPoints += skillPointsToAdd;
        }

        public override bool ValidUnit(Unit unit)
        {
            return base.ValidUnit(unit) && unit.hero && unit.skillTree != null;
        }

        public override string GetDescription()
        {
            return string.IsNullOrWhiteSpace(_descriptionOverride)
                ? buildingData.description.Translate()
                : _descriptionOverride;
        }
    }
}
