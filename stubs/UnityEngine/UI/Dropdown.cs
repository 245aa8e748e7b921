// Stand-in for UnityEngine.UI.Dropdown (Unity UI package): an option list and a selected index; no popup.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>
    /// A list of options with one selected; <see cref="onValueChanged"/> runs when the index changes.
    /// </summary>
    public class Dropdown : Selectable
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

        public void AddOptions(List<OptionData> options)
        {
            _options.AddRange(options);
            RefreshShownValue();
        }

        public void AddOptions(List<string> options)
        {
            foreach (string option in options)
            {
                _options.Add(new OptionData(option));
            }
            RefreshShownValue();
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
}
