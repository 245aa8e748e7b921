/*
 * Raises a hero by one level per visit by adding the experience still missing to reach the next
 * level plus one, then puts the new level into its description; each unit is served once until the
 * inherited entry list is cleared.
 */
using Game.World.Buildings.SingleEntranceBuildings;
using Game.World.Players.Units;
using UnityEngine;
using Utils.Extensions;

namespace Game.World.Buildings.LevelBuildings
{
    public class LevelBuilding : SingleEntranceBuilding
    {
        private string _descriptionOverride;
        
        protected override bool CanSetOwner => false;

        public override void Open(Unit unit)
        {
            if (ValidUnit(unit))
            {
                Entered(unit);
                float missingXp = unit.hero.GetMissingExperienceToNextLevel();
                // One point beyond the missing amount is added, so 250 missing adds 251.
                unit.hero.AddExperience(missingXp + 1f);
                _descriptionOverride = buildingData.description.Translate().Replace("{level}", ($"{unit.hero.level}"));
            }
            else
            {
                _descriptionOverride = buildingData.emptyDescription.Translate();
            }

            base.Open(unit);
        }

        public override string GetDescription()
        {
            return string.IsNullOrWhiteSpace(_descriptionOverride) ? buildingData.description.Translate() : _descriptionOverride;
        }
    }
}
