/*
 * Skill asset that returns a fixed set of bonus damage values, all taken from its serialized
 * fields. The returned set carries damage, armor penetration, critical chance, critical damage and
 * the chance for the bonus to apply. These values are handed to the damage calculation through the
 * ExtraBattleUnitDamageModifier base.
 */
using Game.Battle.BattleUnits.Calculations;
using UnityEngine;

namespace Game.Battle.BattleUnits.Modifiers.Skills
{
    [CreateAssetMenu(fileName = "NewExtraBattleUnitDamageModifierSkill",
        menuName = "Modifiers/Skills/ExtraBattleUnitDamageModifierSkill")]
    public class ExtraBattleUnitDamageModifierSkill : ExtraBattleUnitDamageModifier
    {
        #region fields

        [SerializeField] private float damage;
        [SerializeField] private float armorPenetration;
        [SerializeField] private float criticalChance;
        [SerializeField] private float criticalDamage;
        [SerializeField] private float chance;

        #endregion

        #region methods

        public override ExtraBattleUnitDamage GetExtraBattleUnitDamage()
        {
            // A new object is built on each call, so callers can change it without touching the
            // asset.
            return new ExtraBattleUnitDamage
            {
                Damage = damage,
                ArmorPenetration = armorPenetration,
                CriticalChance = criticalChance,
                CriticalDamage = criticalDamage,
                Chance = chance
            };
        }

        public override bool IsSkill => true;

        #endregion
    }
}
