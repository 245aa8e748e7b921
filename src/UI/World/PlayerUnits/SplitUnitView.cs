/*
 * Dialog for splitting a creature stack in two. A slider picks how many creatures go to the new
 * stack, from 1 to count minus 1, and the labels show what stays and what moves. Split passes the
 * slider value to the slot's Split and closes the dialog.
 */
using UI.Menu;
using UI.World.PlayerUnits.UnitUI.Info.Creatures;
using UnityEngine;
using UnityEngine.UI;
using Utils.Extensions;

namespace UI.World.PlayerUnits
{
    public class SplitUnitView: BaseView<SplitUnitView>
    {
        [SerializeField] private Image icon1;
        [SerializeField] private Image icon2;
        [SerializeField] private TMPro.TextMeshProUGUI title;
        private CreatureSlotView _creatureSlotView;
        [SerializeField] private Slider slider;
        [SerializeField] private TMPro.TextMeshProUGUI leftCount;
        [SerializeField] private TMPro.TextMeshProUGUI splitCount;
        
        private Game.World.Players.Units.BattleUnits.Creatures.Creature Creature => _creatureSlotView.Creature; 
        
        void Start()
        {
            slider.onValueChanged.AddListener(AmountChanged);
        }

        /// <summary>
        /// Clamps the value back into the slider range, then shows the remainder and the split
        /// amount; for example, a stack of 10 with value 3 shows 7 left and 3 split.
        /// </summary>
        public void AmountChanged(float value)
        {
            slider.value = Mathf.Clamp(value, slider.minValue, slider.maxValue);
            value = slider.value;
            leftCount.text = (Creature.count - (int)value).ToString();
            splitCount.text = ((int)value).ToString();
        }
        
        public void Open(CreatureSlotView creatureSlotView)
        {  
            // A stack of one or fewer creatures cannot be split, so the dialog is not opened and
            // the slot is not stored.
            if (creatureSlotView.Creature == null || creatureSlotView.Creature.count  <= 1)
            {
                icon1.sprite = null;
                icon2.sprite = null;
                title.gameObject.name = "Split";
                return;
            }
            
            _creatureSlotView = creatureSlotView;
            icon1.sprite = creatureSlotView.Creature.creatureData.icon;
            icon2.sprite = creatureSlotView.Creature.creatureData.icon;
            title.gameObject.name = creatureSlotView.Creature.creatureData.creatureName.Translate();
            slider.minValue = 1;
            slider.maxValue = creatureSlotView.Creature.count - 1;
            slider.value = 1;
            // Called directly so the labels update even when setting slider.value to 1 did not
            // change it and raised no event.
            AmountChanged(1);
            base.Open();
        }

        public void Split()
        {
            _creatureSlotView.Split((int)slider.value);
            Close();
        }

        public void Inc()
        {
            slider.value = Mathf.Clamp(slider.value + 1, slider.minValue, slider.maxValue);
        }

        public void Dec()
        {
            slider.value = Mathf.Clamp(slider.value - 1, slider.minValue, slider.maxValue);
        }
    }
}
