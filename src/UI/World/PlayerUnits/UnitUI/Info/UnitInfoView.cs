/*
 * Opens the unit info window and fills its parts from one unit: items, creatures, hero statistics,
 * name, portrait, level, experience and skill points. Optional parts are skipped when their
 * reference is unset or when the unit has no hero or no skill tree. The shown unit is kept for the
 * kill and skill-tree actions, and both actions close this window.
 */
using Game.Tips;
using Game.World;
using UI.Menu;
using UI.World.PlayerUnits.UnitUI.Info.Creatures;
using UI.World.PlayerUnits.UnitUI.Info.Popouts;
using UI.World.PlayerUnits.UnitUI.Info.Statistics;
using UI.World.PlayerUnits.UnitUI.SkillTrees;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Game.World.GameManagers;
using Game.World.Players.Units;
using UI.World.PlayerUnits.UnitUI.Info.Items;
using Utils.Extensions;

namespace UI.World.PlayerUnits.UnitUI.Info { 
    public class UnitInfoView : BaseView<UnitInfoView> {
        [SerializeField]
        UnitItemsView unitItemsView;
        [SerializeField]
        UnitCreaturesView unitCreaturesView;
        [SerializeField]
        StatisticsView statisticsView;
        [SerializeField]
        private TextMeshProUGUI unitName;
        Unit _unit;
        [SerializeField]
        private TextMeshProUGUI levelText;
        [SerializeField]
        private TextMeshProUGUI experienceText;
        [SerializeField]
        private TextMeshProUGUI experienceToNextLevelText;
        [SerializeField]
        TextMeshProUGUI skillPointsAvailable;
        [SerializeField]
        private Image unitPortrait;
        

        public void OpenUnitInfo() {
            // With no current human player there is nothing to show, and the window stays as it
            // is.
            var player = TurnManager.Instance.GetCurrentPlayerNonAi();
            if (player == null) {
                return;
            }

            OpenUnitInfo(player.ActiveUnit);
        }
        
        public void OpenUnitInfo(Unit unit) {
            // Stored before the null check, so a null unit also clears the unit that KillUnit and
            // OpenSkillTree act on.
            _unit = unit;
            if (unit == null) {
                return;
            }
            
            if (unitItemsView != null) {
                unitItemsView.Init(unit);
            }

            if (unitCreaturesView != null) {
                unitCreaturesView.Init(unit);
            }

            if (statisticsView != null && unit.hero != null) {
                statisticsView.Init(unit.hero.statistics);
            }

            if (unitName != null) {
                unitName.text = unit.unitData.unitName.Translate();
            }

            unitPortrait.sprite = unit.unitData.icons.sprite;

            if (unit.hero != null) {
                levelText.text = _unit.hero.level.ToString();
                // Experience values are rounded down to whole numbers for display.
                experienceText.text = Mathf.FloorToInt(_unit.hero.GetExperience()).ToString();
                experienceToNextLevelText.text = Mathf.FloorToInt(_unit.hero.GetExperienceToNextLevel()).ToString();
            }

            if (unit.skillTree != null) {
                skillPointsAvailable.text = unit.skillTree.skillPoints.ToString();
            }
            
            // The window opens only after all parts are filled, and then a tip event is raised for
            // it.
            Open();

            TipsManager.Instance.RiseEvent("OpenUnitInfoView");
        }

        public void KillUnit() {
            if (_unit != null) {
                KillUnitPopout.Instance.Open(_unit, OnUnitKill);
            }
        }

        /// <summary>
        /// Closes this window once the popout has killed the unit.
        /// </summary>
        void OnUnitKill() {
            Close();
        }

        public void OpenSkillTree() {
            if (_unit != null) {
                // Closes this window before the skill tree opens for the same unit.
                Close();
                SkillTreeContainerView.Instance.Open(_unit);
            }
        }
    }
}
