/*
 * When the skill first reaches level 1, it adds every listed spell to the hero's spell book.
 * Higher levels add nothing, and a null or empty list does nothing.
 */
using System.Collections.Generic;
using System.Linq;
using Prefabs.Spells.Scripts;
using UnityEngine;

namespace Game.World.Players.Units.UnitSkills
{
    [CreateAssetMenu(menuName = "UnitSkills/SpellUnitSkill")]
    public class SpellUnitSkill : UnitSkill
    {
        [SerializeField]
        private List<Spell> spells;
        public override void OnUnitDeath(Unit unit) { }

        protected override void OnLevelUp(int newLevel)
        {
            if (newLevel == 1 && spells != null && spells.Any())
            {
                foreach (var spell in spells)
                {
                    Unit.hero.SpellCaster.SpellBook.spells.Add(spell);
                }
            }
        }
    }
}
