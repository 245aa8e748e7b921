/*
 * Wall modifier asset that always reduces damage by a fixed amount. Its serialized value becomes
 * the DamageReduction of the reduction it returns. It does not count as a skill, and it is created
 * from the WallModifiers asset menu.
 */
using Game.Battle.BattleUnits.Calculations;
using UnityEngine;

namespace Game.Battle.BattleUnits.Modifiers
{
    [CreateAssetMenu(menuName = "WallModifiers/DefenceWallModifier")]
    public class DefenceWallModifier : ExtraBattleUnitDamageReductionModifier
    {
        #region fields

        public float value;

        #endregion

        #region methods

        /// <summary>
        /// A certain DamageReduction (Chance 1); other fields keep their defaults.
        /// </summary>
        public override ExtraBattleUnitDamageReduction GetExtraBattleUnitDamageReduction()
        {
            return new ExtraBattleUnitDamageReduction
            {
                DamageReduction = value,
                Chance = 1
            };
        }

        /// <summary>
        /// Marks the modifier as a non-skill effect.
        /// </summary>
        public override bool IsSkill => false;

        #endregion
    }
}
