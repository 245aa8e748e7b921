/*
 * Skill asset that carries no behavior of its own and reports only that it is a skill.
 */
using UnityEngine;

namespace Game.Battle.BattleUnits.Modifiers.Skills
{
    [CreateAssetMenu(fileName = "NewFakeSkill", menuName = "Modifiers/Skills/FakeSkill")]
    public class FakeSkill : BattleUnitModifier
    {
        #region fields

        public override bool IsSkill => true;

        #endregion
    }
}
