/*
 * Skill asset that returns fixed damage reduction values from its serialized fields. It copies
 * armor, block chance, damage reduction and the chance for the reduction to apply into a new
 * ExtraBattleUnitDamageReduction on each call. This lets the asset take part in reduction
 * calculations through the ExtraBattleUnitDamageReductionModifier base.
 */
using Game.Battle.BattleUnits.Calculations;
using UnityEngine;

namespace Game.Battle.BattleUnits.Modifiers.Skills
{
    [CreateAssetMenu(fileName = "NewExtraBattleUnitDamageReductionModifierSkill",
        menuName = "Modifiers/Skills/ExtraBattleUnitDamageReductionModifierSkill")]
    public class ExtraBattleUnitDamageReductionModifierSkill : ExtraBattleUnitDamageReductionModifier
    {
        #region fields

        [SerializeField] private float armor;
        [SerializeField] private float magicResist;
        [SerializeField] private float blockChance;
        [SerializeField] private float damageReduction;
        [SerializeField] private float chance;
        #endregion

        #region properties

        public override bool IsSkill => true;

        #endregion

        #region methods

        public override ExtraBattleUnitDamageReduction GetExtraBattleUnitDamageReduction()
        {
            // The magicResist field is not among the values copied here.
            return new ExtraBattleUnitDamageReduction
            {
                Armor = armor,
                BlockChance = blockChance,
                DamageReduction = damageReduction,
                Chance = chance
            };
        }

        #endregion
    }
}
