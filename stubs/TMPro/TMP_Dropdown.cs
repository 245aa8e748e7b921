// Stand-in for TMPro.TMP_Dropdown and TMP_InputValidator (TextMesh Pro package): an option list with a selected index; the validator base.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// A list of options with one selected; <see cref="OptionDropdown{TOption,TEvent}.onValueChanged"/>
    /// runs when the index changes.
    /// </summary>
    public class TMP_Dropdown : OptionDropdown<TMP_Dropdown.OptionData, TMP_Dropdown.DropdownEvent>
    {
        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [Serializable]
        public class OptionData : DropdownOption
        {
            public OptionData()
            {
            }

            public OptionData(string text) : base(text)
            {
            }
        }
    }

    /// <summary>
    /// Checks or rewrites each character typed into an input field.
    /// </summary>
    public abstract class TMP_InputValidator : ScriptableObject
    {
        public abstract char Validate(ref string text, ref int pos, char ch);
    }
}
