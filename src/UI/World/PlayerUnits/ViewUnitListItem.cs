/*
 * One entry in the player's unit list, showing the unit's portrait and, for heroes, the level,
 * movement and mana bars, an active-unit marker and a level-up button. SetUnit binds the unit and
 * subscribes to its active-state changes. FixedUpdate polls the unit each physics step to keep
 * visibility, scale, bars and the level-up button current. The button and tooltip handlers forward
 * to other views using the bound unit.
 */
using Game.World.Players.Units;
using UI.World.PlayerUnits.UnitUI.Info;
using UI.World.PlayerUnits.UnitUI.SkillTrees;
using UnityEngine;
using UnityEngine.UI;

namespace UI.World.PlayerUnits
{
    public class ViewUnitListItem : MonoBehaviour
    {
        [SerializeField]
        private Image heroImage;
        [SerializeField]
        private TMPro.TextMeshProUGUI levelText;
        [HideInInspector]
        public Unit unit;
        [SerializeField]
        private Image activeIndicatorImg;
        [SerializeField]
        private Image movementLeftImg;
        [SerializeField]
        private Image manaLeftImg;
        
        [SerializeField]
        private Button levelUpIndicator;

        /// <summary>
        /// Scale applied to entries that are not the owner's active unit; the active one is drawn
        /// at full size.
        /// </summary>
        public float notActiveScale = 0.8f;
        
        /// <summary>
        /// The last hero level seen, used to detect a level gain between updates.
        /// </summary>
        private int _level;

        public void SetUnit(Unit unit)
        {
            if (unit == null)
            {
                // A null unit leaves nothing to show, so the entry destroys itself.
                Destroy(gameObject);
                return;
            }
            
            unit.OnUnitActiveStateChange += UnitOnUnitActiveStateChange;
            this.unit = unit;
            gameObject.SetActive(unit.IsActive());
            
            Refresh();

            if (levelUpIndicator != null)
            {
                levelUpIndicator.gameObject.SetActive(false);
            }
        }

         private void UnitOnUnitActiveStateChange(Unit unit, bool isActive)
        {
            gameObject.SetActive(isActive);
        }

        private void FixedUpdate()
        {
            // The entry hides itself when the unit is gone or has no hero.
            if (unit == null || unit.hero == null)
            {
                gameObject.SetActive(false);
                return;
            }
            
            if(unit.IsActive() != gameObject.activeSelf)
                gameObject.SetActive(unit.IsActive());
            
            // The marker and scale change only on transitions, detected through the marker's
            // activeSelf, so they are not reset every step.
            if (unit.BaseWorldObject.GetOwner().ActiveUnit == unit)
            {
                if (!activeIndicatorImg.gameObject.activeSelf)
                {
                    activeIndicatorImg.gameObject.SetActive(true);
                    transform.localScale = new Vector3(1f,1f,1f);
                }
            }
            else
            {
                if (activeIndicatorImg.gameObject.activeSelf)
                {
                    activeIndicatorImg.gameObject.SetActive(false);
                    transform.localScale = new Vector3(notActiveScale,notActiveScale,1f);
                }
            }

            // A rise in hero level, for example from 4 to 5, shows the level-up button; _level is
            // then updated, so the button is shown once per gain.
            if (_level < unit.hero.level)
            {
                ShowLevelUpIndicator();
            }

            _level = unit.hero.level;

            levelText.text = unit.hero.level.ToString();
            movementLeftImg.fillAmount = unit.turnBasedNavAgent.GetMovementPointsLeftPercentage();
            // Mana bar fill is mana over max mana; for example, 30 of 60 gives 0.5.
            manaLeftImg.fillAmount = unit.hero.statistics[Game.World.GameObjectStatistics.StatisticsType.Mana].value / unit.hero.statistics[Game.World.GameObjectStatistics.StatisticsType.MaxMana].value;

            // The level-up button is hidden again once no skill points remain.
            if (unit.skillTree.skillPoints < 1 && levelUpIndicator.gameObject.activeSelf)
                levelUpIndicator.gameObject.SetActive(false);
        }

        public void SetManaToolTipMessage(UI.ToolTips.ToolTipMessage toolTipMessage)
        {
            // Replaces the {Mana} and {MaxMana} placeholders with floored values; for example,
            // 12.7 shows as 12.
            toolTipMessage.Message = toolTipMessage.Message.Replace("{Mana}", Mathf.FloorToInt(unit.hero.statistics[Game.World.GameObjectStatistics.StatisticsType.Mana].value).ToString())
                .Replace("{MaxMana}", Mathf.FloorToInt(unit.hero.statistics[Game.World.GameObjectStatistics.StatisticsType.MaxMana].value).ToString());
        }
        
        public void SetMovementToolTipMessage(UI.ToolTips.ToolTipMessage toolTipMessage)
        {
            toolTipMessage.Message = toolTipMessage.Message.Replace("{MovementPointsLeft}", unit.turnBasedNavAgent.GetMovementPointsLeft().ToString())
                .Replace("{MovementPoints}", unit.turnBasedNavAgent.GetMovementPoints().ToString());
        }
        
        public void OpenHeroPanel()
        {
            UnitInfoView.Instance.OpenUnitInfo(unit);
        }

        public void OpenHeroSkillTree()
        {
            SkillTreeContainerView.Instance.Open(unit);
        }

        public void FocusHero()
        {
            unit.Select();
        }

        public void OpenUnitInfo()
        {
            UnitInfoView.Instance.OpenUnitInfo(unit);
        }

        public void ShowLevelUpIndicator()
        {
            if (levelUpIndicator != null)
                levelUpIndicator.gameObject.SetActive(true);
        }

        public void LevelUpIndicatorClick()
        {
            SkillTreeContainerView.Instance.Open(unit);
            if (levelUpIndicator != null)
                levelUpIndicator.gameObject.SetActive(false);
        }
        
        public void Refresh()
        {
            heroImage.sprite = unit.unitData.icon;
            if (unit.hero != null)
            {
                levelText.text = unit.hero.level.ToString();
                // Syncing _level here keeps FixedUpdate from treating the current level as a new
                // gain.
                _level = unit.hero.level;
            }
        }
    }
}
