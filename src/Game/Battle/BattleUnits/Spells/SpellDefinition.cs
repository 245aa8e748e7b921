/*
 * Spell assets: a spell book holding spell groups, an empty group type, and per-spell data with
 * id, target rules, range and movement speed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Battle.BattleUnits.Spells
{
    public class SpellBook : ScriptableObject
    {
        public List<SpellGroup> spellGroups;
    }
    public class SpellGroup : ScriptableObject
    {
    }
    public class SpellData : ScriptableObject
    {
        public int id;
        public SpellCastTarget spellCastTarget;
        public SpellTeamTarget spellTeamTarget;
        /// <summary>
        /// Radius that HeroSpell.TargetNodes passes to the grid's GetInRange.
        /// </summary>
        public int spellRange;
        public float movementSpeed;
    }
}
