/*
 * A group of skills inside a tree. Init swaps each skill asset for an Instantiate copy and
 * initializes it. Levels and subscriptions then belong to per-unit copies instead of the shared
 * assets. Level is the sum of all its skills' levels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace Game.World.Players.Units.UnitSkills
{
    [Serializable]
    public class UnitSkillBranch
    {
        [NonSerialized][HideInInspector]
        public UnitSkillTree unitSkillTree;

        public Unit Unit => unitSkillTree.Unit;

        public int Level => unitSkills.Sum(x => x.level);

        public List<UnitSkill> unitSkills = new List<UnitSkill>();
        
        public void Init(UnitSkillTree ownerUnitSkillTree)
        {
            unitSkillTree = ownerUnitSkillTree;
            var instances = new List<UnitSkill>();
            foreach (var skill in unitSkills.Select(UnityEngine.Object.Instantiate<UnitSkill>))
            {
                instances.Add(skill);
                skill.Init(this);
            }
            unitSkills = instances;
        }
    }
}
