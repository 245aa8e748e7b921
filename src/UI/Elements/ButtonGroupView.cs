/*
 * Makes a set of buttons behave as a single-choice group. Awake links each button to this group,
 * hooks its click to SelectButton and keeps only the first button marked selected. After that,
 * each new selection unselects the previous one through Select.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Elements
{
    public class ButtonGroupView : MonoBehaviour
    {
        [SerializeField] public List<GroupSelectButton> buttons;

        private GroupSelectButton _selectButton;


        private void Awake()
        {
            if (buttons == null) return;
            // The first non-null button already flagged selected becomes the initial choice; if
            // none is flagged, nothing starts selected.
            _selectButton = buttons.FirstOrDefault(x => x != null && x.selected);
            foreach (var button in buttons)
            {
                if (button == null) continue;
                button.buttonGroupView = this;
                
                button.Button.onClick.AddListener(button.SelectButton);
                // Buttons are compared by their game object's instance ID, and every button except
                // the initial choice has its flag cleared.
                if (_selectButton != null && button.gameObject.GetInstanceID() != _selectButton.gameObject.GetInstanceID()) button.selected = false;
                
            }

            // Selecting the initial button applies its selected background and registers it with
            // the group through Select.
            if (_selectButton != null) _selectButton.SelectButton();
        }

        public void Select(GroupSelectButton groupSelectButton)
        {
            if (_selectButton != null && _selectButton.gameObject.GetInstanceID() != groupSelectButton.gameObject.GetInstanceID()) _selectButton.Unselect();
            _selectButton = groupSelectButton;
        }
    }
}
