/*
 * Shows a map tooltip for a castle and its defending unit. It gives the building info and optional
 * extra-info row, the defender's name in the title, and one creature slot view per defender slot.
 * A power bar compares the defender with the active unit of the current non-AI player. The slot
 * views receive this tooltip's private methods as callbacks, so they read and change the
 * defender's creature array through _unit, which Show sets. The power bar and difficulty label are
 * hidden when the viewer owns the castle or has no active unit.
 */
using System.Collections.Generic;
using System.Linq;
using Game.World.Buildings;
using Game.World.Buildings.Castles;
using Game.World.Buildings.SingleEntranceBuildings;
using Game.World.GameManagers;
using Game.World.Players.Units;
using Game.World.Players.Units.BattleUnits.Creatures;
using UI.ToolTips.Units;
using UI.World.PlayerUnits.UnitUI.Info.Creatures;
using UnityEngine;
using UnityEngine.UI;
using Utils.Extensions;

namespace UI.ToolTips.Buildings
{
    public class CastleOnMapTooltip : ToolTip
    {
          [SerializeField] private TMPro.TextMeshProUGUI title;
        [SerializeField] private TMPro.TextMeshProUGUI type;
        [SerializeField] private TMPro.TextMeshProUGUI owner;
        [SerializeField] protected Image extraInfoImage;
        [SerializeField] protected TMPro.TextMeshProUGUI extraInfoText;
        [SerializeField] private Image icon;
        [SerializeField] private List<CreatureSlotView> creatureSlotViews;

        [SerializeField] private Image powerFill;
        [SerializeField] private TMPro.TextMeshProUGUI powerText;
        [SerializeField] private TMPro.TextMeshProUGUI difficultyText;

        /// <summary>
        /// Difficulty bands are matched against the defender's share of total power.
        /// GetPowerCompare takes the first entry in list order whose maxValue reaches that share,
        /// so the list order decides which band wins when several qualify.
        /// </summary>
        public List<PowerCompare> powerCompare = new List<PowerCompare>();


        /// <summary>
        /// The defender of the castle shown last. Show sets it, and every slot callback uses it.
        /// </summary>
        private Unit _unit;

        public override ToolTipType ToolTipType => ToolTipType.CastleOnMap;

        private PowerCompare GetPowerCompare(float power)
        {
            // With bands in the order 0.3, 0.6, 1.0, a share of 0.45 picks 0.6. A share above
            // every maxValue falls back to the last entry, and an empty list gives null.
            foreach (var compare in powerCompare)
            {
                if (compare.maxValue >= power)
                {
                    return compare;
                }
            }

            return powerCompare.LastOrDefault();
        }

        public override void Show(Vector3 position, object item, float height = 0)
        {
            if (item is not Building building || building.buildingData == null)
            {
                return;
            }

            title.text = building.buildingName.Translate();
            type.text = building.buildingData.categoryName.Translate();
            owner.text = building.owner.playerData.name.Translate();
            icon.sprite = building.buildingData.icon;

            if (extraInfoText != null && extraInfoImage != null)
            {
                extraInfoImage.gameObject.SetActive(false);
                extraInfoText.gameObject.SetActive(false);
                SetExtraInfo(building);
            }

            _unit = building.DefendingUnit;
            // This overwrites the building name set above, so the title shows the defending unit's
            // name.
            title.text = _unit.unitData.unitName.Translate();

            // Assumes creatureSlotViews has at least as many entries as the defender has creature
            // slots. Any extra views are not initialized.
            for (int i = 0; i < _unit.creatures.Length; i++)
            {
                creatureSlotViews[i].Init(i, GetOwner, GetCreature, SetCreature, CanRemove, HasEmptySlot, AddCreature);
            }


            float power = _unit.GetPower();
            float opponentPower = 0;
            var opponentUnit = MonoBehaviourSingleton<TurnManager>.Instance.GetCurrentPlayerNonAi()?.ActiveUnit;

            // Compares game objects by instance ID, so a castle owned by the human viewer shows no
            // power comparison.
            if (MonoBehaviourSingleton<TurnManager>.Instance.GetCurrentPlayerNonAi().gameObject.GetInstanceID() ==
                building.owner.gameObject.GetInstanceID())
            {
                powerFill.gameObject.SetActive(false);
                powerText.gameObject.SetActive(false);
                difficultyText.gameObject.SetActive(false);
            }
            else if (opponentUnit == null)
            {
                powerFill.gameObject.SetActive(false);
                powerText.gameObject.SetActive(false);
                difficultyText.gameObject.SetActive(false);
            }
            else
            {
                powerFill.gameObject.SetActive(true);
                powerText.gameObject.SetActive(true);
                difficultyText.gameObject.SetActive(true);

                if (opponentUnit != null)
                {
                    opponentPower = opponentUnit.GetPower();
                }

                // Example: defender power 300 and viewer power 100 give a fill of 0.25 and the
                // text "25 - 75", with the viewer's share first. The difficulty value is then
                // 0.75, the defender's share.
                float total = power + opponentPower;
                float fill = opponentPower / total;
                powerFill.fillAmount = fill;
                int powerPercentageValue = Mathf.RoundToInt(fill * 100);
                powerText.text = $"{powerPercentageValue} - {100 - powerPercentageValue}";

                float powerCompareValue = 1 - fill;
                var powerCompareFound = GetPowerCompare(powerCompareValue);
                if (powerCompareFound != null)
                {
                    difficultyText.text = powerCompareFound.textValue.Translate();
                    difficultyText.color = powerCompareFound.textColor;
                }
                else
                {
                    // With no band found, the label is cleared and set to white.
                    difficultyText.text = string.Empty;
                    difficultyText.color = Color.white;
                }
            }

            base.Show(position, building.buildingData.tooltipDescription);
        }


        private void SetExtraInfo(Building building)
        {
            // The castle branch shows the last building when one was already built this turn. The
            // single-entrance branch shows when the current player's active unit fails ValidUnit.
            if (building is Castle castle)
            {
                if (!castle.CanBuildBuilding())
                {
                    var castleBuilding = castle.lastBuildingBuild;
                    if (castleBuilding != null)
                    {
                        extraInfoImage.gameObject.SetActive(true);
                        extraInfoText.gameObject.SetActive(true);
                        extraInfoText.text =
                            "Building has already been built this turn. Wait until the next turn. " +
                            castleBuilding.GetCastleBuildingData().BuildingName;
                        extraInfoImage.sprite = castleBuilding.GetLevelData().icon;
                    }
                }
            }

            if (building is SingleEntranceBuilding singleEntranceBuilding)
            {
                var unit = MonoBehaviourSingleton<TurnManager>.Instance.GetCurrentPlayer().ActiveUnit;
                if (unit != null && !singleEntranceBuilding.ValidUnit(unit))
                {
                    extraInfoImage.gameObject.SetActive(true);
                    extraInfoText.gameObject.SetActive(true);
                    extraInfoText.text = unit.unitData.unitName.Translate() + " has already visited this building.";
                    extraInfoImage.sprite = unit.unitData.icon;
                }
            }
        }

        private bool AddCreature(CreatureData creatureData, int amount)
        {
            return _unit.AddCreature(creatureData, amount, true);
        }

        private bool HasEmptySlot()
        {
            return _unit.creatures.Any(x => x == null);
        }

        private Unit GetOwner()
        {
            return _unit;
        }

        private bool CanRemove(Unit unit)
        {
            // Removal is always allowed when the defender has no hero, or when the request comes
            // from the defender itself. Otherwise the defender must hold more than one creature,
            // so a hero's last stack cannot be taken.
            if (_unit.hero == null || unit != null && _unit.gameObject.GetInstanceID() == unit.gameObject.GetInstanceID())
            {
                return true;
            }

            return _unit.creatures.Count(x => x != null) > 1;
        }

        /// <summary>
        /// Returns null instead of failing if Show has not set a defender yet. slotIndex must lie
        /// within the creature array.
        /// </summary>
        private Creature GetCreature(int slotIndex)
        {
            if (_unit == null)
            {
                return null;
            }

            return _unit.creatures[slotIndex];
        }

        private void SetCreature(int slotIndex, Creature creature)
        {
            if (_unit == null)
            {
                return;
            }

            // Passing null clears the slot. A creature placed here is given to the defender, and
            // its transform is moved under the defender's object.
            _unit.creatures[slotIndex] = creature;
            if (creature != null)
            {
                creature.unit = _unit;
                creature.transform.parent = _unit.transform;
            }
        }
    }
}
