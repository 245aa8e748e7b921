/*
 * Window listing a unit's skill trees and its unspent skill points. Open(Unit) fills the header,
 * binds each tree in the unit's skill container to the matching preset SkillTreeView by index, and
 * opens the window. The parameterless Open does the same for the current human player's active
 * unit. Every Update re-reads the point count and redraws all trees when it differs from the last
 * value seen.
 */
using System.Collections.Generic;
using Game.Tips;
using Game.World.GameManagers;
using Game.World.Players.Units;
using Game.World.Players.Units.UnitSkills;
using UI.Menu;
using UnityEngine;
using Utils.Extensions;

namespace UI.World.PlayerUnits.UnitUI.SkillTrees
{
    public class SkillTreeContainerView : BaseView<SkillTreeContainerView>
    {
        [SerializeField] 
        private TMPro.TextMeshProUGUI heroName;
        
        [SerializeField]
        private TMPro.TextMeshProUGUI availablePoints;

        [SerializeField]
        private List<SkillTreeView> skillTreeViews;
        
        private UnitSkillContainer _unitSkillContainer;
        private int lastTimeSkillPoints;

        public void Open(Unit unit)
        {
            if (unit == null)
            {
                return;
            }
            
            heroName.text = unit.unitData.unitName.Translate();

            _unitSkillContainer = unit.skillTree;
            if (_unitSkillContainer == null)
            {
                return;
            }
            
            // Binds the container back to its unit when that link is missing, because the point
            // count below is read through it.
            if (_unitSkillContainer.unit == null)
            {
                _unitSkillContainer.unit = unit;
            }
            
            
            // Trees and views are paired by position, so skillTreeViews needs at least as many
            // entries as the unit has trees.
            for (int i = 0; i < _unitSkillContainer.unitSkillTrees.Count; i++)
            {
                skillTreeViews[i].Init(_unitSkillContainer.unitSkillTrees[i]);
            }

            
            lastTimeSkillPoints = _unitSkillContainer.unit.skillTree.skillPoints;
            availablePoints.text = _unitSkillContainer.unit.skillTree.skillPoints.ToString();
            
            base.Open();
            TipsManager.Instance.RiseEvent("OpenUnitInfoView");

        }

        public override void Open()
        {
            Game.World.Players.Player player = TurnManager.Instance.GetCurrentPlayerNonAi();
            if (player == null)
            {
                return;
            }
            Open(player.ActiveUnit);
        }

        public override void Update()
        {
            if (_unitSkillContainer == null)
            {
                return;
            }

            // A change in points, for example from 2 to 1 after learning a skill, triggers a
            // redraw of which skills can still be learned.
            if (_unitSkillContainer.unit.skillTree.skillPoints != lastTimeSkillPoints)
            {
                foreach (var skillTreeView in skillTreeViews)
                {
                    skillTreeView.UpdateView();
                }
            }
            
            lastTimeSkillPoints = _unitSkillContainer.unit.skillTree.skillPoints;
            availablePoints.text = _unitSkillContainer.unit.skillTree.skillPoints.ToString();
            
            base.Update();
        }
    }
}
