/*
 * Adds a serialized Statistics bundle to a hero's statistics, once per unit until the inherited
 * entry list is cleared. Open, for the active unit only, records the entry, applies the bonus and
 * shows the translated description. If the unit was already served or has no hero, Open shows the
 * empty description instead. OpenBuilding applies the same bonus only for AI players, after
 * base.OpenBuilding has run.
 */
using Game.World.Buildings.SingleEntranceBuildings;
using Game.World.GameManagers;
using Game.World.GameObjectStatistics;
using Game.World.Players.Units;
using UnityEngine;
using Utils.Extensions;

namespace Game.World.Buildings.StatisticsBuildings
{
    public class StatisticsBuilding : SingleEntranceBuilding
    {
        [SerializeField] private Statistics statisticsToAdd;
        private string _descriptionOverride;

        protected override bool CanSetOwner => false;

        public override void Open(Unit unit)
        {
            if (WorldManager.ActiveUnit == null || unit.gameObject.GetInstanceID() !=
                WorldManager.ActiveUnit.gameObject.GetInstanceID())
            {
                return;
            }

            // The check must come before Entered: once a unit is recorded, it fails ValidUnit
            // until the list is cleared.
            if (ValidUnit(unit))
            {
                Entered(unit);
                unit.hero.statistics.Add(statisticsToAdd);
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

            if (!ValidUnit(unit) || !unit.Player.playerData.isAi)
            {
                return;
            }

            Entered(unit);
            unit.hero.statistics.Add(statisticsToAdd);
        }

        public override string GetDescription()
        {
            return string.IsNullOrWhiteSpace(_descriptionOverride)
                ? buildingData.description.Translate()
                : _descriptionOverride;
        }
    }
}
