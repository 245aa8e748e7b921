/*
 * A titled group of skill branches with its own icon and border color. Init records the container
 * and initializes each branch. Unit resolves through the container, and Level sums the branch
 * levels, giving the total levels of every skill in the tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game.World.Players.Units.UnitSkills
{
    [Serializable]
    public class UnitSkillTree
    {
        public Sprite icon;
        public Color borderColor;
        public string title;
        [NonSerialized]
        public UnitSkillContainer unitSkillContainer;
        public Unit Unit => unitSkillContainer.unit;

        public int Level => unitSkillBranches.Sum(x => x.Level);
        public List<UnitSkillBranch> unitSkillBranches = new List<UnitSkillBranch>();
        
        public void Init(UnitSkillContainer ownerUnitSkillContainer)
        {
            unitSkillContainer = ownerUnitSkillContainer;
            foreach (var unitSkillBranch in unitSkillBranches)
            {
                unitSkillBranch.Init(this);
            }
        }
    }
}
