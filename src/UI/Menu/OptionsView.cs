/*
 * Options menu whose controls are synced from SettingsManager.Settings each time Open runs: three
 * toggles, the speed button groups and the unit indicator dropdown. Listeners write each change
 * straight back into the matching Settings field; nothing here persists those values. Open
 * finishes by calling the base Open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DradariaSettings;
using UI.Elements;
using Game.World.Indicators;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Menu {
    public class OptionsView : BaseView<OptionsView> {
        public Toggle showDialogsToggle;
        public Toggle showTauntToggle;
        public Toggle showTips;
        public TMP_Dropdown unitIndicator;

        public List<SpeedButtonData> worldSpeed;
        public List<SpeedButtonData> battleSpeed;

        private void Start() {
        }

        public override void Open() {
            showDialogsToggle.isOn = SettingsManager.Settings.showDialogs;
            showDialogsToggle.onValueChanged.AddListener(ShowDialogs);
            
            showTips.isOn = SettingsManager.Settings.showTips;
            showTips.onValueChanged.AddListener(ShowTips);
            
            showTauntToggle.isOn = SettingsManager.Settings.showTaunts;
            showTauntToggle.onValueChanged.AddListener(ShowTaunts);

            // float.Epsilon makes this effectively exact equality. A stored speed of 1.5 selects
            // only the entry whose speed is exactly 1.5. If nothing matches, no button is
            // selected.
            worldSpeed.FirstOrDefault(x =>
                x != null && Math.Abs(x.speed - SettingsManager.Settings.worldSpeed) < float.Epsilon &&
                x.button != null)?.button.SelectButton();

            battleSpeed.FirstOrDefault(x =>
                    x != null && Math.Abs(x.speed - SettingsManager.Settings.battleSpeed) < float.Epsilon &&
                    x.button != null)
                ?.button.SelectButton();

            // Controls are filled before base.Open so the view shows current values as soon as it
            // appears.
            InitUnitIndicator();

            base.Open();
        }

        public void ShowTips(bool value) {
            SettingsManager.Settings.showTips = value;
        }

        public void ShowDialogs(bool value) {
            SettingsManager.Settings.showDialogs = value;
        }

        public void ShowTaunts(bool value) {
            SettingsManager.Settings.showTaunts = value;
        }

        private void InitUnitIndicator() {
            // The dropdown index is cast directly to and from UnitIndicatorType here and in
            // UnitIndicatorTypeChanged. Enum.GetNames lists names in value order, so option i must
            // be the member whose value is i.
            var unitIndicatorTypes = Enum.GetNames(typeof(UnitIndicatorType));
            
            // Without a dropdown assigned, the unit indicator setting is left as it is and not
            // shown.
            if (unitIndicator == null) {
                return;
            }

            unitIndicator.options = unitIndicatorTypes.Select(x => new TMP_Dropdown.OptionData(x)).ToList();
            unitIndicator.value = (int) SettingsManager.Settings.unitIndicatorType;
            unitIndicator.RefreshShownValue();
            unitIndicator.onValueChanged.AddListener(UnitIndicatorTypeChanged);
        }

        private void UnitIndicatorTypeChanged(int value) {
            SettingsManager.Settings.unitIndicatorType = (UnitIndicatorType)value;
        }
    }
    
    /// <summary>
    /// Serializable so the speed lists can be filled in the inspector. Each entry pairs a group
    /// button with the speed it stands for.
    /// </summary>
    [Serializable]
    public class SpeedButtonData {
        public GroupSelectButton button;
        public float speed;
    }
}
