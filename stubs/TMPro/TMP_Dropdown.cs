// Stand-in for TMPro.TMP_Dropdown and TMP_InputValidator (TextMesh Pro package): an option list with a selected index; the validator base.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// A list of options with one selected; <see cref="onValueChanged"/> runs when the index changes.
    /// </summary>
    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        /// <summary>
        /// One option: a label and an optional image.
        /// </summary>
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string _text;
            [SerializeField] private Sprite _image;

            public OptionData()
            {
            }

            public OptionData(string text)
            {
                _text = text;
            }

            public string text
            {
                get => _text;
                set => _text = value;
            }

            public Sprite image
            {
                get => _image;
                set => _image = value;
            }
        }

        [SerializeField] private List<OptionData> _options = new List<OptionData>();
        [SerializeField] private int _value;
        [SerializeField] private DropdownEvent _onValueChanged = new DropdownEvent();

        public List<OptionData> options
        {
            get => _options;
            set
            {
                _options = value;
                RefreshShownValue();
            }
        }

        public DropdownEvent onValueChanged
        {
            get => _onValueChanged;
            set => _onValueChanged = value;
        }

        /// <summary>The selected index, clamped to the options.</summary>
        public int value
        {
            get => _value;
            set => Set(value, true);
        }

        public void ClearOptions()
        {
            _options.Clear();
            _value = 0;
            RefreshShownValue();
        }

        /// <summary>Unity redraws the caption here; nothing is drawn in the stand-in.</summary>
        public void RefreshShownValue()
        {
        }

        private void Set(int input, bool notify)
        {
            // As in Unity, a dropdown without options ignores the new value.
            if (input == _value || _options.Count == 0)
            {
                return;
            }
            _value = Mathf.Clamp(input, 0, _options.Count - 1);
            RefreshShownValue();
            if (notify)
            {
                _onValueChanged.Invoke(_value);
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
