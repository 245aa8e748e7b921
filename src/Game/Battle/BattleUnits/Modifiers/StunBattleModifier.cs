/*
 * Buff asset that carries no behavior of its own and reports only that it is not a skill.
 */
using UnityEngine;

namespace Game.Battle.BattleUnits.Modifiers
{
    [CreateAssetMenu(fileName = "NewStunBattleModifier", menuName = "Modifiers/Buffs/StunBattleModifier")]
    public class StunBattleModifier : BattleUnitModifier
    {
        #region fields

        public override bool IsSkill => false;

        #endregion
    }
}
