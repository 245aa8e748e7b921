/*
 * Skill asset that carries no behavior of its own and reports only that it is a skill.
 */
using UnityEngine;

namespace Game.Battle.BattleUnits.Modifiers.Skills
{
    [CreateAssetMenu(fileName = "NewCounterAttackSkill", menuName = "Modifiers/Skills/CounterAttackSkill")]
    public class CounterAttackSkill : BattleUnitModifier
    {
        #region fields

        public override bool IsSkill => true;

        #endregion
    }
}
