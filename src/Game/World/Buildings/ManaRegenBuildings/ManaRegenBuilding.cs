/*
 * Refills a hero's mana to its maximum, once per unit until the inherited entry list is cleared.
 * Open requires the active unit, records the entry, refills the mana and puts the restored amount
 * into the description. OpenBuilding does the same refill only for AI players, after
 * base.OpenBuilding has run. GetDescription falls back to the translated base description until
 * Open has set an override.
 */
using Game.World.Buildings.SingleEntranceBuildings;
using Game.World.GameManagers;
using Game.World.GameObjectStatistics;
using Game.World.Players.Units;
using UnityEngine;
using Utils.Extensions;

namespace Game.World.Buildings.ManaRegenBuildings
{
    public class ManaRegenBuilding : SingleEntranceBuilding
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
                // The gain is measured before the refill overwrites Mana: MaxMana 30 and Mana 12
                // give 18, which is shown floored in the {mana} placeholder.
                float manaToGive = unit.hero.statistics[StatisticsType.MaxMana].value -
                                   unit.hero.statistics[StatisticsType.Mana].value;
                unit.hero.statistics[StatisticsType.Mana].value =
                    unit.hero.statistics[StatisticsType.MaxMana].value;
                _descriptionOverride =
                    buildingData.description.Translate().Replace("{mana}", Mathf.FloorToInt(manaToGive).ToString());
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

            // Open grants to any valid unit; this route grants only to units of AI players.
            if (!ValidUnit(unit) || !unit.Player.playerData.isAi)
            {
                return;
            }

            Entered(unit);
            unit.hero.statistics[StatisticsType.Mana].value =
                unit.hero.statistics[StatisticsType.MaxMana].value;
        }

        public override string GetDescription()
        {
            return string.IsNullOrWhiteSpace(_descriptionOverride)
                ? buildingData.description.Translate()
                : _descriptionOverride;
        }
    }
}
