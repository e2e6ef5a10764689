// Stand-in for TextMeshPro's text, input field and dropdown (TMPro), for running the scripts without the engine.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        public string text = "";
        public float fontSize = 36;
        public bool richText = true;
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_InputField : Selectable
    {
        public UnityEvent<string> onValueChanged = new UnityEvent<string>();
        private string _text = "";

        public string text
        {
            get => _text;
            set
            {
                value ??= "";
                if (_text == value)
                    return;
                _text = value;
                onValueChanged.Invoke(value);
            }
        }

        /// <summary>
        /// This stub's body is empty, so calling it does nothing here, whereas
        /// TMP_InputField.ActivateInputField focuses the field so that it takes typed text.
        /// </summary>
        public void ActivateInputField()
        {
        }
    }

    public class TMP_Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;

            public OptionData(string text)
            {
                this.text = text;
            }
        }

        public List<OptionData> options = new List<OptionData>();
        public UnityEvent<int> onValueChanged = new UnityEvent<int>();
        private int _value;

        // As TMP does: no change when set to the current value or when there are no options, else clamped.
        public int value
        {
            get => _value;
            set
            {
                if (value == _value || options.Count == 0)
                    return;
                _value = Mathf.Clamp(value, 0, options.Count - 1);
                onValueChanged.Invoke(_value);
            }
        }

        public void AddOptions(List<string> options)
        {
            foreach (var option in options)
                this.options.Add(new OptionData(option));
        }
    }
}
