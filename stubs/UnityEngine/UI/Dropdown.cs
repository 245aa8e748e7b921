// Stand-in for UnityEngine.UI.Dropdown (Unity UI package): an option list and a selected index; no popup.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>
    /// A list of options with one selected; <see cref="onValueChanged"/> runs when the index changes.
    /// </summary>
    public class Dropdown : OptionDropdown<Dropdown.OptionData, Dropdown.DropdownEvent>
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

        public void AddOptions(List<OptionData> options)
        {
            this.options.AddRange(options);
            RefreshShownValue();
        }

        public void AddOptions(List<string> options)
        {
            foreach (string option in options)
            {
                this.options.Add(new OptionData(option));
            }
            RefreshShownValue();
        }
    }

    /// <summary>
    /// One option: a label and an optional image.
    /// </summary>
    [Serializable]
    public class DropdownOption
    {
        [SerializeField] private string _text;
        [SerializeField] private Sprite _image;

        public DropdownOption()
        {
        }

        public DropdownOption(string text)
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

    /// <summary>
    /// The option list and selected index shared by the UI and TextMesh Pro dropdowns.
    /// </summary>
    public abstract class OptionDropdown<TOption, TEvent> : Selectable where TEvent : UnityEvent<int>, new()
    {
        [SerializeField] private List<TOption> _options = new List<TOption>();
        [SerializeField] private int _value;
        [SerializeField] private TEvent _onValueChanged = new TEvent();

        public List<TOption> options
        {
            get => _options;
            set
            {
                _options = value;
                RefreshShownValue();
            }
        }

        public TEvent onValueChanged
        {
            get => _onValueChanged;
            set => _onValueChanged = value;
        }

        /// <summary>The selected index, clamped to the options.</summary>
        public int value
        {
            get => _value;
            set => Set(value);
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

        private void Set(int input)
        {
            // As in Unity, a dropdown without options ignores the new value.
            if (input == _value || _options.Count == 0)
            {
                return;
            }
            _value = Mathf.Clamp(input, 0, _options.Count - 1);
            RefreshShownValue();
            _onValueChanged.Invoke(_value);
        }
    }
}
