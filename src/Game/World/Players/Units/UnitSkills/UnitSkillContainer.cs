/*
 * Root of a unit's skills: spendable skill points plus the skill trees. Init marks the container
 * initialized and initializes each tree, which initializes its branches and skills. When the unit
 * has a hero, Init also adds one skill point per hero LevelUp event.
 */
using System;
using System.Collections.Generic;
using Game.World.Players.Units.BattleUnits.Heroes;
using UnityEngine;

namespace Game.World.Players.Units.UnitSkills
{
    [Serializable]
    public class UnitSkillContainer
    {
        public int skillPoints;
        public List<UnitSkillTree> unitSkillTrees;
        [HideInInspector]
        public Unit unit;
        [HideInInspector]
        [SerializeField]
        public bool initialized;
        public void Init(Unit ownerUnit)
        {
            // ownerUnit is not stored in unit here, and skill initialization reads Unit through
            // that field, so unit must already be set.
            initialized = true;
            foreach (var unitSkillTree in unitSkillTrees)
            {
                unitSkillTree.Init(this);
            }
            if (ownerUnit.hero != null)
            {
                ownerUnit.hero.LevelUp += HeroOnLevelUp;
            }
        }
        
        private void HeroOnLevelUp(int level)
        {
            skillPoints++;
        }
    }
}
