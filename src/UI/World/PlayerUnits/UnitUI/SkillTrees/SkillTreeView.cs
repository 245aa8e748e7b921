/*
 * Shows one skill tree: its icon, translated title, border color and level, plus one
 * SkillTreeBranchView per branch under branchesTransform. The tree is exposed publicly so skill
 * cells can read the container's skill points from it. UpdateView redraws the branches and the
 * level.
 */
using System.Collections.Generic;
using Game.World.Players.Units.UnitSkills;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utils.Extensions;

namespace UI.World.PlayerUnits.UnitUI.SkillTrees
{
    public class SkillTreeView : MonoBehaviour
    {
        [SerializeField] 
        private Image icon;
        [SerializeField]
        private Image border;
        [SerializeField]
        private TextMeshProUGUI title;
        [SerializeField]
        private TextMeshProUGUI level;
        [SerializeField]
        private Transform branchesTransform;
        [SerializeField] 
        private SkillTreeBranchView skillTreeBranchViewPrefab;
        
        /// <summary>
        /// Set by Init and read by UnitSkillView.UpdateView through SkillTreeBranchView;
        /// NonSerialized keeps Unity from saving it with the object.
        /// </summary>
        [System.NonSerialized]
        public UnitSkillTree skillTree;
        private readonly List<SkillTreeBranchView> _skillTreeBranchViews = new List<SkillTreeBranchView>();

        public void Init(UnitSkillTree unitSkillTree)
        {
            skillTree = unitSkillTree;
            icon.sprite = skillTree.icon;
            title.text = skillTree.title.Translate();
            border.color = skillTree.borderColor;
            level.text = skillTree.Level.ToString();
            // Old branch views are destroyed before new ones are built, so reopening for another
            // unit does not duplicate branches.
            Clear();
            foreach (var unitSkillTreeBranch in unitSkillTree.unitSkillBranches)
            {
                var unitSkillBranchView = Instantiate(skillTreeBranchViewPrefab, branchesTransform);
                unitSkillBranchView.Init(this, unitSkillTreeBranch);
                _skillTreeBranchViews.Add(unitSkillBranchView);
            }
            
        }
        
        public void Clear()
        {
            if (_skillTreeBranchViews.Count > 0)
            {
                foreach (var skillTreeBranchView in _skillTreeBranchViews)
                {
                    Destroy(skillTreeBranchView.gameObject);
                }
                _skillTreeBranchViews.Clear(); 
            }
        }

        public void UpdateView()
        {
            foreach (var skillTreeBranchView in _skillTreeBranchViews)
            {
                skillTreeBranchView.UpdateView(this);
            }
            // The level label is set again here because Init is the only other place that writes
            // it.
            level.text = skillTree.Level.ToString();
        }
    }
}
