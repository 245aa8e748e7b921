/*
 * Formats a float as a rounded percentage and writes it to the TextMeshProUGUI on the same object.
 */
using TMPro;
using UnityEngine;

namespace UI {
    public class ShowSliderValue : MonoBehaviour {
        private TextMeshProUGUI _percentageText;
        /// <summary>
        /// Fetches the text component on first use, so TextUpdate also works if it is called before
        /// Awake.
        /// </summary>
        private TextMeshProUGUI PercentageText
        {
            get
            {
                if (_percentageText == null)
                {
                    _percentageText = GetComponent<TextMeshProUGUI>();
                }

                return _percentageText;
            }
        }

        private void Awake()
        {
            _percentageText = GetComponent<TextMeshProUGUI>();
        }

        public void TextUpdate(float value) {
            // For example, 0.456 becomes 46 and shows "46%". Values outside 0 to 1 are not
            // clamped.
            PercentageText.text = Mathf.RoundToInt(value * 100) + "%";
        }
    }
}
