/*
 * Shows a map tooltip for a unit: its icon and translated name, plus one creature slot view per
 * creature slot wired to callbacks on this tooltip. For a unit not owned by the current non-AI
 * player, it also shows a power bar and a difficulty label comparing it with the current player's
 * active unit. Awake sorts the difficulty bands by maxValue, so the band lookup finds the lowest
 * band that covers a given share.
 */
using System.Collections.Generic;
using System.Linq;
using Game.World.GameManagers;
using Game.World.Players.Units;
using Game.World.Players.Units.BattleUnits.Creatures;
using UI.World.PlayerUnits.UnitUI.Info.Creatures;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Utils.Extensions;

namespace UI.ToolTips.Units
{
    public class UnitOnMapToolTip : ToolTip
    {
        [SerializeField] private TMPro.TextMeshProUGUI title;
        [SerializeField] private Image unitImage;
        [SerializeField] private List<CreatureSlotView> creatureSlotViews;

        [SerializeField] private Image powerFill;
        [SerializeField] private TMPro.TextMeshProUGUI powerText;
        [SerializeField] private TMPro.TextMeshProUGUI difficultyText;

        public List<PowerCompare> powerCompare = new List<PowerCompare>();


        /// <summary>
        /// The unit shown last. Init sets it, and every slot callback reads or writes its creature
        /// array.
        /// </summary>
        private Unit _unit;

        public override ToolTipType ToolTipType => ToolTipType.UnitOnMap;

        private void Awake()
        {
            // Ascending order makes GetPowerCompare's first match the tightest band. For example,
            // bands 1.0, 0.3, 0.6 become 0.3, 0.6, 1.0, so a share of 0.45 picks 0.6 rather than
            // 1.0.
            powerCompare = powerCompare.OrderBy(x => x.maxValue).ToList();
        }


        private PowerCompare GetPowerCompare(float power)
        {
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
            if (item is not Unit unit)
            {
                return;
            }

            Init(unit);
            base.Show(position, height);
        }


        /// <summary>
        /// Public, so callers can fill the view directly without Show. It sets _unit before wiring
        /// the slot views, because they read it back through the callbacks.
        /// </summary>
        public void Init(Unit unit)
        {
            _unit = unit;
            unitImage.sprite = unit.unitData.icons.icon;
            title.text = unit.unitData.unitName.Translate();

            for (int i = 0; i < unit.creatures.Length; i++)
            {
                creatureSlotViews[i].Init(i, GetOwner, GetCreature, SetCreature, CanRemove, HasEmptySlot, AddCreature);
            }


            float power = unit.GetPower();
            float opponentPower = 0;
            // The opponent is the current player's active unit, while the ownership check below
            // uses the current non-AI player.
            var opponentUnit = MonoBehaviourSingleton<TurnManager>.Instance.GetCurrentPlayer()?.ActiveUnit;

            // Units the viewer owns get no comparison, and returning here also skips the power
            // math.
            if (MonoBehaviourSingleton<TurnManager>.Instance.GetCurrentPlayerNonAi().gameObject.GetInstanceID() ==
                _unit.Player.gameObject.GetInstanceID())
            {
                powerFill.gameObject.SetActive(false);
                powerText.gameObject.SetActive(false);
                difficultyText.gameObject.SetActive(false);
                return;
            }

            if (opponentUnit == null)
            {
                powerFill.gameObject.SetActive(false);
                powerText.gameObject.SetActive(false);
                difficultyText.gameObject.SetActive(false);
                return;
            }

            

            powerFill.gameObject.SetActive(true);
            powerText.gameObject.SetActive(true);
            difficultyText.gameObject.SetActive(true);
            
            if (opponentUnit != null)
            {
                opponentPower = opponentUnit.GetPower();
            }

            float total = power + opponentPower;
            // fill is the opponent's share. Unit power 200 and opponent power 600 give 0.75 and
            // the text "75 - 25". The difficulty value is then 0.25, this unit's share.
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
                difficultyText.text = string.Empty;
                difficultyText.color = Color.white;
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
            // Removal is always allowed when the unit has no hero, or when the request comes from
            // the unit itself. A hero's unit must keep at least one creature, so with one left
            // this returns false.
            if (_unit.hero == null || unit != null && _unit.gameObject.GetInstanceID() == unit.gameObject.GetInstanceID())
            {
                return true;
            }

            return _unit.creatures.Count(x => x != null) > 1;
        }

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

            // Null clears the slot. A new creature is given to this unit, and its transform is
            // moved under the unit.
            _unit.creatures[slotIndex] = creature;
            if (creature != null)
            {
                creature.unit = _unit;
                creature.transform.parent = _unit.transform;
            }
        }
    }

    [System.Serializable]
    public class PowerCompare
    {
        /// <summary>
        /// Upper bound of the band. It is compared with the shown unit's share of total power, a
        /// value from 0 to 1.
        /// </summary>
        public float maxValue;
        public Color textColor;
        public string textValue;
    }
}
