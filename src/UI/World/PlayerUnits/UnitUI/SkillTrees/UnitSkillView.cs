/*
 * One skill cell in a branch. It renders one of three states from the skill's level and the
 * container's skill points. A click goes through the confirmation prompt: Learn only shows the
 * prompt, and the skill's LevelUp runs when the prompt's Accept calls back into this cell.
 */
using Game.World.Players.Units.UnitSkills;
using Testowe;
using UI.ToolTips;
using UnityEngine;
using UnityEngine.UI;
using Utils.Extensions;

namespace UI.World.PlayerUnits.UnitUI.SkillTrees
{
    public class UnitSkillView : MonoBehaviour
    {
        private MultiImageButton _multiImageButton;

        public TMPro.TextMeshProUGUI level;
        
        public UnitSkill unitSkill;
        public Image background;
        public Image foreground;
        public Sprite backgroundEnabled;
        public Sprite backgroundDisabled;

        public Image pointsBackground;
        public Sprite pointsBackgroundEnabled;
        public Sprite pointsBackgroundDisabled;
        
        public void Init(SkillTreeView skillTreeView, UnitSkill unitSkill)
        {
            this.unitSkill = unitSkill;
            
            // The button is looked up here, so UpdateView must not run before Init.
            _multiImageButton = GetComponent<MultiImageButton>();
            UpdateView(skillTreeView);
        }

        public void UpdateView(SkillTreeView skillTreeView)
        {
            // A learnable skill gets enabled art and an interactable button. A skill that cannot
            // be learned and is at max level gets enabled art with the button component disabled.
            // Any other case gets disabled art and a non-interactable button.
            if (!unitSkill.CanLearn(skillTreeView.skillTree.unitSkillContainer.skillPoints))
            {
                if (unitSkill.level == unitSkill.maxLevel)
                {
                    _multiImageButton.enabled = false;
                    background.sprite = backgroundEnabled;
                    foreground.sprite = unitSkill.icon;
                    pointsBackground.sprite = pointsBackgroundEnabled;
                    
                    
                }
                else
                {
                    _multiImageButton.interactable = false;
                    background.sprite = backgroundDisabled;
                    foreground.sprite = unitSkill.disabledIcon;
                    pointsBackground.sprite = pointsBackgroundDisabled;
                }
            }
            else
            {
                // Interactable is set back to true because the same cell is redrawn after every
                // point change and may have been made non-interactable earlier.
                _multiImageButton.interactable = true;
                background.sprite = backgroundEnabled;
                foreground.sprite = unitSkill.icon;
                pointsBackground.sprite = pointsBackgroundEnabled;

            }

            // Shown as current/max, for example 2/3.
            level.text = $"{unitSkill.level}/{unitSkill.maxLevel}";
        }

        public void Learn()
        {
            SkillTreeConfirmationView.Instance.Show(this);
        }

        public void LevelUp()
        {
            unitSkill.LevelUp();
        }

        public void ShowTooltip(Vector3 position, float width)
        {
            ToolTipManager.Instance.ShowUnitSkill(position, unitSkill, width);
        }
    }
}
