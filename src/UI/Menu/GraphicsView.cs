/*
 * Fills the resolution dropdown from the platform's supported resolutions and the fullscreen
 * dropdown from every FullScreenMode value, each preselected to what the screen uses now. Apply
 * later reads both dropdown indexes back and writes them to Screen. SetQuality and SetFullScreen
 * act at once, with no Apply needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Utils.Extensions;

namespace UI.Menu {
    public class GraphicsView : BaseView<GraphicsView> {
        /// <summary>
        /// Cached so that a dropdown index can be mapped back to the same entry in SetResolution,
        /// even if Screen.resolutions would return something else later.
        /// </summary>
        private Resolution[] _resolutions;

        public Dropdown resolutionDropdown;
        public Dropdown fullscreenDropdown;

        private void Start() {
            _resolutions = Screen.resolutions;
            resolutionDropdown.ClearOptions();

            // Matches on width and height only, and the first match wins. With 1920x1080 at 60Hz
            // and at 144Hz both listed, the 60Hz entry is picked if it comes first. With no match
            // the first option stays selected.
            int currentResolutionIndex = 0;
            for (int i = 0; i < _resolutions.Length; i++) {
                if (Screen.currentResolution.width == _resolutions[i].width 
                    && Screen.currentResolution.height == _resolutions[i].height) {
                    currentResolutionIndex = i;
                    break;
                }
            }

            // Options are added in the same order as _resolutions, so the dropdown value is an
            // index into that array.
            resolutionDropdown.AddOptions(_resolutions.Select(x => $"{x.width} x {x.height} {x.refreshRate}Hz").ToList());
            resolutionDropdown.value = currentResolutionIndex;
            resolutionDropdown.RefreshShownValue();

            fullscreenDropdown.ClearOptions();
            List<Dropdown.OptionData> options = new List<Dropdown.OptionData>();
            foreach(FullScreenMode mode in Enum.GetValues(typeof(FullScreenMode))) {
                options.Add(new Dropdown.OptionData() { 
                    text = mode.ToString().Translate()
                });
            }
            fullscreenDropdown.AddOptions(options);
            // The enum value is used as the option index. Enum.GetValues lists members in
            // ascending value order, so option i is the member whose value is i as long as the
            // values run from zero without gaps.
            fullscreenDropdown.value = (int)Screen.fullScreenMode;
            fullscreenDropdown.RefreshShownValue();
        }

        public void SetQuality(int qualityIndex) {
            QualitySettings.SetQualityLevel(qualityIndex);
        }

        public void SetFullScreen(bool isFullScreen) {
            Screen.fullScreen = isFullScreen;
        }

        public void Apply() {
            SetResolution(resolutionDropdown.value);

            Screen.fullScreenMode = (FullScreenMode)fullscreenDropdown.value;
        }

        public void SetResolution(int resolutionIndex) {
            Resolution resolution = _resolutions[resolutionIndex];
            // Passes the current fullscreen flag. In Apply the mode is then overwritten right
            // after this call.
            Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreen);
        }
    }
}
