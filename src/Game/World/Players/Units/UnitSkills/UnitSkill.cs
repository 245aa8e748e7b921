/*
 * Base for skill assets. Init ties the instance to its branch and forwards the unit's OnDeath to
 * OnUnitDeath. LevelUp pays the cost, raises level and then calls OnLevelUp, so subclasses see the
 * new level. CanLearn decides whether the next level may be bought. Unit is reached through
 * branch, tree and container, so it needs Init to have run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game.World.Players.Units.UnitSkills
{
    public abstract class UnitSkill : ScriptableObject
    {
        public int             id;
        public Sprite          icon;
        public Sprite          disabledIcon;
        public int             level;
        public int             maxLevel;
        public string          title;
        public string          description;
        public List<RequiredSkillToUnblock> requiredSkills;
        public List<int>       upgradeCost;
        [NonSerialized]
        public UnitSkillBranch unitSkillBranch;
        public Unit            Unit => unitSkillBranch.Unit;

        public abstract void OnUnitDeath(Unit                  unit);
        protected abstract void OnLevelUp(int newLevel);

        public virtual void Init(UnitSkillBranch ownerUnitSkillBranch)
        {
            unitSkillBranch = ownerUnitSkillBranch;
            Unit.OnDeath    += UnitOnDeath;
        }

        private void UnitOnDeath(Unit unit)
        {
            OnUnitDeath(unit);
        }
        
        public virtual void LevelUp()
        {
            // The cost is taken from the level being left: going from 0 to 1 costs upgradeCost[0].
            // Neither CanLearn nor the point balance is checked here.
            unitSkillBranch.unitSkillTree.unitSkillContainer.skillPoints -= upgradeCost[level];
            level++;
            OnLevelUp(level);
        }

        /// <summary>
        /// level &lt; maxLevel is tested first, so upgradeCost[level] is never read at max level.
        /// Example: maxLevel 3, upgradeCost [1, 2, 2], level 1 and 2 points available pass this
        /// part.
        /// </summary>
        public virtual bool CanLearn(int availablePoints)
        {
            // Every required skill must be at least at the stated level in the same branch; a
            // higher level also satisfies it.
            return (level < maxLevel && availablePoints >= upgradeCost[level]) && (requiredSkills == null || !requiredSkills.Any() || unitSkillBranch.unitSkills.Count(x => requiredSkills.Any(z => z.id == x.id && x.level >= z.level)) == requiredSkills.Count);
        }
        public virtual string GetDescription()
        {
            return description;
        }
    }
}
