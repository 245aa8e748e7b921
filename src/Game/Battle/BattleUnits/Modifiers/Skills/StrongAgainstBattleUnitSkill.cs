/*
 * Skill that grants bonus damage against certain creatures. A creature qualifies if its data
 * matches a listed id, fraction or tier. Units that are not creatures never qualify.
 */
using System.Collections.Generic;
using System.Linq;
using Game.World.Players;
using Game.World.Players.Units.BattleUnits.Creatures;
using UnityEngine;

namespace Game.Battle.BattleUnits.Modifiers.Skills
{
    [CreateAssetMenu(fileName = "NewStrongAgainstBattleUnitSkill", menuName = "Modifiers/Skills/StrongAgainstBattleUnitSkill")]
    public class StrongAgainstBattleUnitSkill : BattleUnitModifier
    {
        #region fields

        /// <summary>
        /// A null or empty list is skipped, so it matches nothing rather than everything.
        /// </summary>
        [SerializeField] private List<Fraction> fractions;
        [SerializeField] private List<CreatureTier> tiers;
        [SerializeField] private List<int> ids;

        [SerializeField] private float value;
        #endregion
        #region methods

        /// <summary>
        /// Checks ids, then fractions, then tiers, and returns at the first match. The bonus is
        /// therefore not stacked: with a value of 0.5, a creature matching both its id and its tier
        /// still gets 0.5, not 1.0.
        /// </summary>
        public float ExtraDamageVersus(BattleUnit battleUnit)
        {
            if (battleUnit.BattleUnitType != BattleUnitType.Creature)
            {
                return 0;
            }

            // A unit can report the Creature type without being a Creature object; such a unit
            // also gets 0.
            var creature = battleUnit as Creature;
            if (creature == null)
            {
                return 0;
            }

            if (ids != null && ids.Any() && ids.Contains(creature.creatureData.id))
            {
                return value;
            }

            if (fractions != null && fractions.Any() && fractions.Contains(creature.creatureData.fraction))
            {
                return value;
            }

            if (tiers != null && tiers.Any() && tiers.Contains(creature.creatureData.tier))
            {
                return value;
            }

            return 0;
        }

        public override bool IsSkill => true;

        #endregion
    }
}
