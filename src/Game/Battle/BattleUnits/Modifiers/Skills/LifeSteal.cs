/*
 * Skill that heals the attacker by a share of the damage it has just dealt. It reacts only to
 * AfterAttack events, when the attack result is known. It declares Creature as the unit type it
 * applies to.
 */
using System.Collections.Generic;
using Game.Battle.BattleUnits.BattleUnitEvents;
using UnityEngine;

namespace Game.Battle.BattleUnits.Modifiers.Skills
{
    [CreateAssetMenu(fileName = "NewLifeSteal", menuName = "Modifiers/Skills/LifeSteal")]
    public class LifeSteal : BattleUnitModifier
    {
        #region fields

        /// <summary>
        /// Multiplier on the damage dealt; 0.25 returns a quarter of it as healing.
        /// </summary>
        public float value;
        #endregion

        #region properties

        public override bool IsSkill => true;

        public override List<BattleUnitEventType> battleUnitEventType => new List<BattleUnitEventType>
        {
            BattleUnitEventType.AfterAttack
        };

        public override List<BattleUnitType> battleUnitTypes => new List<BattleUnitType>
        {
            BattleUnitType.Creature
        };

        #endregion

        #region methods

        public override void OnAttackEvent(AttackEvent attackEvent)
        {
            if (!battleUnitEventType.Contains(attackEvent.BattleUnitEventType))
            {
                return;
            }

            // Example: 40 damage with a value of 0.25 heals the source for 10.
            var amountToHeal = attackEvent.AttackResult.Damage * value;
            attackEvent.Source.Heal(amountToHeal);
        }

        #endregion
    }
}
