/*
 * Shows a damage preview for an attack by the battle's current unit on a target Creature. Show
 * stores the target and fills the fields once. FixedUpdate then repeats Display on every physics
 * step while the component is active, so the values follow changes in the current unit. Display
 * closes the tooltip when there is no current unit or that unit is not an enemy of the target.
 * Otherwise it reads min and max ranges from DealDamageCalculation.GetMinMaxAttack and writes them
 * into the text fields.
 */
using System.Globalization;
using Game.Battle;
using Game.Battle.BattleUnits.Calculations;
using Game.World.Players.Units.BattleUnits.Creatures;
using TMPro;

namespace UI.ToolTips.Units
{
    public class DamageIndicatorToolTip : ToolTip
    {
        public TextMeshProUGUI minDmgText;
        public TextMeshProUGUI maxDmgText;
        public TextMeshProUGUI minToKillText;
        public TextMeshProUGUI maxToKillText;
        public TextMeshProUGUI blockMinChanceText;
        public TextMeshProUGUI blockMaxChanceText;
        public TextMeshProUGUI critMinChanceText;
        public TextMeshProUGUI critMaxChanceText;
        public TextMeshProUGUI minCritDmgText;
        public TextMeshProUGUI maxCritDmgText;
        public TextMeshProUGUI minCritToKillText;
        public TextMeshProUGUI maxCritToKillText;
        private Creature target;
        public override ToolTipType ToolTipType => ToolTipType.DamageIndicator;

        /// <summary>
        /// Items that are not a Creature return without changing target; the base gets an empty
        /// string because all content lives in the text fields.
        /// </summary>
        public override void Show(UnityEngine.Vector3 position, object item, float height = 0)
        {
            var creature = item as Creature;
            if (creature == null)
            {
                return;
            }

            target = creature;
            Display();
            var text = "";
            base.Show(position, text, height);
        }

        /// <summary>
        /// Unity calls FixedUpdate only while the component is enabled and its object active, so
        /// the refresh stops while the panel is inactive.
        /// </summary>
        private void FixedUpdate()
        {
            Display();
        }

        private void Display()
        {
            var creature = BattleManager.Instance.current;
            
            if (creature == null)
            {
                // The activeSelf check calls Hide only when the panel is active, for example not
                // when Show runs Display on a panel that is still inactive.
                if (gameObject.activeSelf)
                {
                    Hide();
                }
                return;
            }
            // If the current unit is not an enemy of the target, the tooltip closes instead of
            // showing numbers.
            if (!creature.IsEnemyTo(target))
            {
                if (gameObject.activeSelf)
                {
                    Hide();
                }
                return;
            }
            
            var attack = DealDamageCalculation.GetMinMaxAttack(creature, target);

            // Chances and damages are floored, for example 12.9 becomes 12 and -0.5 becomes -1,
            // then printed with the invariant culture.
            var blockMin = System.Math.Floor(attack.BlockChance.min);
            blockMinChanceText.text = blockMin.ToString(CultureInfo.InvariantCulture);

            var blockMax = System.Math.Floor(attack.BlockChance.max);
            blockMaxChanceText.text = blockMax.ToString(CultureInfo.InvariantCulture);
            
            var minDmg = System.Math.Floor(attack.Damage.min);
            minDmgText.text = minDmg.ToString(CultureInfo.InvariantCulture);
            
            var maxDmg = System.Math.Floor(attack.Damage.max);
            maxDmgText.text = maxDmg.ToString(CultureInfo.InvariantCulture);
            
            // Unit counts are written as they are, without flooring.
            minToKillText.text = attack.UnitsToDie.min.ToString();
            maxToKillText.text = attack.UnitsToDie.max.ToString();

            
            var critMin = System.Math.Floor(attack.CriticalHitChance.min);
            critMinChanceText.text = critMin.ToString(CultureInfo.InvariantCulture);
            
            var critMax = System.Math.Floor(attack.CriticalHitChance.max);
            critMaxChanceText.text = critMax.ToString(CultureInfo.InvariantCulture);
            
            var minCrit = System.Math.Floor(attack.CriticalDamage.min);
            minCritDmgText.text = minCrit.ToString(CultureInfo.InvariantCulture);
            
            var maxCrit = System.Math.Floor(attack.CriticalDamage.max);
            maxCritDmgText.text = maxCrit.ToString(CultureInfo.InvariantCulture);
            
            minCritToKillText.text = attack.CriticalUnitsToDie.min.ToString();
            maxCritToKillText.text = attack.CriticalUnitsToDie.max.ToString();
        }
    }
}
