/*
 * Limits a TMP_InputField's text to letters, digits, underscore, space and hyphen, and keeps an
 * optional button interactable only while the field holds text. OnValueChanged checks just the
 * last character, so it relies on being called after each edit; it then either refreshes the
 * button or drops that character.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Utilities
{
    public class CustomInputField : MonoBehaviour
    {
        private TMP_InputField _field;
        [SerializeField] private Button _button;

        private void Awake()
        {
            _field = GetComponent<TMP_InputField>();
        }

        private void OnEnable()
        {
            // _field is null when no TMP_InputField sits on this object, and then nothing is done.
            if (!_field) return;

            if (_button != null) _button.interactable = _field.text != "";
        }

        public void OnValueChanged()
        {
            if (!_field) return;

            if (_field.text.Length == 0)
            {
                UpdateButton();
                return;
            }

            var lastChar = _field.text[_field.text.Length - 1];

            if (lastChar is >= 'A' and <= 'Z')
            {
                UpdateButton();
                return;
            }

            if (lastChar is >= 'a' and <= 'z')
            {
                UpdateButton();
                return;
            }

            if (lastChar is >= '0' and <= '9')
            {
                UpdateButton();
                return;
            }

            switch (lastChar)
            {
                case '_':
                case ' ':
                case '-':
                    UpdateButton();
                    return;
            }

            // Any other last character is removed, e.g. "ab!" becomes "ab".
            _field.text = _field.text.Remove(_field.text.Length - 1);
        }

        public void UpdateButton()
        {
            if (_button != null) _button.interactable = _field.text != "";
        }
    }
}
