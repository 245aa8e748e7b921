/*
 * Writes the current local time, in short format, into the text on every fixed update step.
 */
using System;
using TMPro;
using UnityEngine;

namespace UI {
    public class RealTimeView : MonoBehaviour {
        public TextMeshProUGUI timeText;

        private void FixedUpdate() {
            timeText.text = DateTime.Now.ToShortTimeString();
        }
    }
}
