/*
 * Shows one statistic as a label, an icon and value text, refreshed on every physics step while a
 * value is set. Init fills the label and icon only when those fields are assigned. InitDamage also
 * stores a damage range so that damage shows as a span.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Game.World.GameObjectStatistics;
using UI.ToolTips;
using Utils.Extensions;

namespace UI.World.PlayerUnits.UnitUI.Info.Statistics {
    public class StatisticsValueView : MonoBehaviour {
        
        [SerializeField]
        private Image icon;
        [SerializeField]
        private TextMeshProUGUI labelText;
        [SerializeField]
        private TextMeshProUGUI valueText;
        [SerializeField]
        private bool colorValue;

        public StatisticsValue statisticsValue;
        /// <summary>
        /// Range added to and subtracted from the damage value; it stays null for every other
        /// statistic.
        /// </summary>
        private StatisticsValue _extraValue;
        
        public void Init(StatisticsValue statisticsValue) {
            
            this.statisticsValue = statisticsValue;
            if (labelText != null) {
                labelText.text = statisticsValue.statisticsData.statisticsName.Translate();
            }

            if (icon != null) {
                icon.sprite = statisticsValue.statisticsData.icon;
            }

            UpdateValueView();
        }
        
        public void InitDamage(StatisticsValue damage, StatisticsValue damageRange) {
            // Must be set before Init, because Init draws the value straight away.
            _extraValue = damageRange;
            Init(damage);
        }

        /// <summary>
        /// Polling here keeps the text current as the value changes, without needing change events.
        /// </summary>
        private void FixedUpdate() {
            if (statisticsValue != null) {
                UpdateValueView();
            }
        }

        void UpdateValueView() {
            switch (statisticsValue.statisticsData.statisticsType) {
                case StatisticsType.Damage:
                    // Example: damage 10 with a range of 3 shows "7-13".
                    valueText.text = _extraValue != null
                        ? $"{statisticsValue.value- _extraValue.value}-{statisticsValue.value + _extraValue.value}"
                        : statisticsValue.ToDisplayString();
                    break;
                default:
                    valueText.text = statisticsValue.ToDisplayString();
                    break;
            }
            
            // Colouring happens only when it is enabled on this instance; otherwise the text keeps
            // its existing colour.
            if (colorValue) {
                valueText.color = statisticsValue.GetDisplayColor();
            }
        }

        public void ShowTooltip(Vector3 position, float height) {
            ToolTipManager.Instance.ShowStatistics(position, statisticsValue, height);
        }
    }
}
