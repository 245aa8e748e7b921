/*
 * Grants a fixed amount of experience to a hero through two routes: Open grants to any valid unit
 * and builds a description containing the amount, while OpenBuilding grants only when the unit's
 * player is AI. Both routes first require the unit to be WorldManager.ActiveUnit, compared by game
 * object instance ID. Both call Entered before adding experience, so the inherited ValidUnit
 * rejects a repeat visit until the entry list is cleared. GetDescription returns the text built by
 * the last Open.
 */
using Game.World.Buildings.SingleEntranceBuildings;
using Game.World.GameManagers;
using Game.World.Players.Units;
using UnityEngine;
using Utils.Extensions;

namespace Game.World.Buildings.ExperienceBuildings
{
    public class ExperienceBuilding : SingleEntranceBuilding
    {
        /// <summary>
        /// Experience granted per visit. Values of 1 or less are replaced by 1000 in Awake, Open
        /// and OpenBuilding, so 0 becomes 1000 while 1.5 is kept.
        /// </summary>
        public float experienceToAdd;
        
        private string _descriptionOverride;
        
        protected override bool CanSetOwner => false;

        protected override void Awake()
        {
            base.Awake();

            if (experienceToAdd <= 1f)
            {
                experienceToAdd = 1000f;
            }
        }

        public override void Open(Unit unit)
        {
            if (WorldManager.ActiveUnit == null || unit.gameObject.GetInstanceID() !=
                WorldManager.ActiveUnit.gameObject.GetInstanceID())
            {
                return;
            }

            if (experienceToAdd <= 1f)
            {
                experienceToAdd = 1000f;
            }
            
            if (ValidUnit(unit))
            {
                Entered(unit);
                unit.hero.AddExperience(experienceToAdd);
                // The {experience} placeholder gets the floored amount, so 1250.7 is shown as
                // 1250.
                _descriptionOverride = buildingData.description.Translate()
                    .Replace("{experience}", Mathf.FloorToInt(experienceToAdd).ToString());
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

            if (experienceToAdd <= 1f)
            {
                experienceToAdd = 1000f;
            }
            
            base.OpenBuilding(unit);
            
            if (!ValidUnit(unit) || !unit.Player.playerData.isAi)
            {
                return;
            }
            
            Entered(unit);
            unit.hero.AddExperience(experienceToAdd);
        }

        public override bool ValidUnit(Unit unit)
        {
            return base.ValidUnit(unit) && unit.hero;
        }

        public override string GetDescription()
        {
            // Before any Open has run, the translated description is returned as is, with its
            // placeholder left unfilled.
            return string.IsNullOrWhiteSpace(_descriptionOverride)
                ? buildingData.description.Translate()
                : _descriptionOverride;
        }
    }
}
