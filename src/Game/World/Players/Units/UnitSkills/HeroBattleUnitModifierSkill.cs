/*
 * Appends the modifier for the new level to the hero's heroModifiers, creating the list first if
 * it is null. Earlier levels' modifiers stay, so they build up. No hero, or too few entries for
 * the level, means nothing changes.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Battle.BattleUnits.Modifiers;
using UnityEngine;

namespace Game.World.Players.Units.UnitSkills
{
    [CreateAssetMenu(menuName = "UnitSkills/HeroBattleUnitModifierSkill")]
    public class HeroBattleUnitModifierSkill : UnitSkill
    {
        public List<BattleUnitModifier> modifiersPerLevel = new List<BattleUnitModifier>();
        public override void OnUnitDeath(Unit                  unit) { }

        protected override void OnLevelUp(int newLevel)
        {
            if (Unit.hero == null || modifiersPerLevel.Count < newLevel)
            {
                return;
            }
            if (Unit.hero.heroModifiers == null)
            {
                Unit.hero.heroModifiers = new List<BattleUnitModifier>();
            }
            Unit.hero.heroModifiers.Add(modifiersPerLevel[newLevel - 1]);
        }
    }
}
