using Game.Battle.BattleUnits.Calculations;
using UnityEngine;

namespace Game.Battle.BattleUnits.Modifiers
{
    /// <summary>
    /// Wall effect that provides a flat damage reduction and is not counted as a skill.
    /// </summary>
    [CreateAssetMenu(menuName = "WallModifiers/DefenceWallModifier")]
    public class DefenceWallModifier : ExtraBattleUnitDamageReductionModifier
    {
        #region fields

        public float value;

        #endregion

        #region methods

        /// <summary>
        /// Only DamageReduction is set; other fields keep their defaults.
        /// </summary>
        public override ExtraBattleUnitDamageReduction GetExtraBattleUnitDamageReduction()
        {
            return new ExtraBattleUnitDamageReduction
            {
                DamageReduction = value
            };
        }

        public override bool IsSkill => false;

        #endregion
    }
}
