/*
 * Skill that, when its holder attacks, may place a timed buff on the unit being attacked. A roll
 * is made only for Attack events. On success, it instantiates the buff prefab and calls Init on
 * the attack's target, which attaches the buff's own modifier copy.
 */
using System.Collections.Generic;
using Game.Battle.BattleUnits.BattleUnitEvents;
using UnityEngine;

namespace Game.Battle.BattleUnits.Modifiers.Skills
{
    [CreateAssetMenu(fileName = "NewBuffTargetOnAttackSkill", menuName = "Modifiers/Skills/BuffTargetOnAttackSkill")]
    public class BuffTargetOnAttackSkill : BattleUnitModifier
    {
        #region fields

        [SerializeField] private float chance;
        [SerializeField] private BattleUnitBuff battleUnitBuffPrefab;

        #endregion

        #region properties

        public override bool IsSkill => true;

        public override List<BattleUnitEventType> battleUnitEventType => new List<BattleUnitEventType>
        {
            BattleUnitEventType.Attack
        };

        #endregion

        #region methods

        /// <summary>
        /// Events of any other type skip the roll and go straight to the base hook.
        /// </summary>
        public override void OnAttackEvent(AttackEvent attackEvent)
        {
            if (battleUnitEventType.Contains(attackEvent.BattleUnitEventType))
            {
                // Random.Range with float bounds can return both 0 and 1, so a chance of 1 always
                // succeeds, and a chance of 0.25 succeeds on about a quarter of attacks.
                var rand = Random.Range(0f, 1f);
                if (chance >= rand)
                {
                    var battleUnitBuff = Instantiate(battleUnitBuffPrefab);
                    battleUnitBuff.Init(attackEvent.Target);
                }
            }

            base.OnAttackEvent(attackEvent);
        }

        #endregion
    }
}
