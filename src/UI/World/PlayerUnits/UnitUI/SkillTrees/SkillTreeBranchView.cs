/*
 * Builds one branch of a skill tree. Init clears any previous skill cells and creates one
 * UnitSkillView per skill in the branch under this transform. UpdateView asks each cell to redraw
 * against the owning tree.
 */
using System.Collections.Generic;
using Game.World.Players.Units.UnitSkills;
using UnityEngine;

namespace UI.World.PlayerUnits.UnitUI.SkillTrees
{
    public class SkillTreeBranchView : MonoBehaviour
    {
        [SerializeField]
        private UnitSkillView unitSkillViewPrefab;
        private readonly List<UnitSkillView> _unitSkillViews = new List<UnitSkillView>();

        public void Init(SkillTreeView skillTreeView, UnitSkillBranch unitSkillBranch)
        {
            // Clearing first lets Init be called again for another unit without leaving old cells
            // behind.
            Clear();
            foreach (var unitSkill in unitSkillBranch.unitSkills)
            {
                var unitSkillView = Instantiate(unitSkillViewPrefab, transform);
                unitSkillView.Init(skillTreeView, unitSkill);
                _unitSkillViews.Add(unitSkillView);
            }
        }

        public void Clear()
        {
            if (_unitSkillViews.Count > 0)
            {
                foreach (var unitSkillView in _unitSkillViews)
                {
                    Destroy(unitSkillView.gameObject);
                }
                // The list is emptied after destroying so later calls do not touch destroyed
                // objects.
                _unitSkillViews.Clear(); 
            }
        }

        public void UpdateView(SkillTreeView skillTreeView)
        {
            foreach (var unitSkillView in _unitSkillViews)
            {
                unitSkillView.UpdateView(skillTreeView);
            }
        }
    }
}
