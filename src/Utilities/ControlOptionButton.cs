using TMPro;
using UnityEngine;

namespace Utilities
{
    /// <summary>
    ///     Manages functionality for buttons under the Controls tab in Options (layout is subject to change).
    ///     <para></para>
    ///     <para></para>Turn:
    ///     <br />Awake: Assigns <c>_text</c> to the TMP_Text component in children.
    ///     <br />OnEnable: Sets text to the current key.
    ///     <br />Update: Does nothing while _sleeping is true. This script "sleeps" to avoid unnecessary computing.
    ///     <br />OnClick_ChangeControl: Sets _sleeping to false, so that Update listens to input and changes the button's
    ///     respective KeyCode to the next key pressed.
    ///     <br />ResetControl: Sets the control back to its default key.
    /// </summary>
    /// <remarks>See also: <see cref="GameInputManager"/> (where the key mapping is stored).</remarks>
    public class ControlOptionButton : MonoBehaviour
    {
        /// <summary>
        /// Starts asleep so Update does no key scanning until OnClick_ChangeControl wakes it.
        /// </summary>
        private bool _sleeping = true;
        private TMP_Text _text;
        [SerializeField] private GameObject _controlBackground;
        public string Control;

        private void Awake()
        {
            // Finds TMP_Text in children and stores it so we can cache it.
            // We then have instant access to the text component.
            _text = GetComponentInChildren<TMP_Text>();
        }

        private void OnEnable()
        {
            // This method will change any control options opened to the current controls.
            _text.text = GameInputManager.GetKeyCode(Control).ToString();
        }

        /// <summary>
        /// While awake, every KeyCode is polled each frame, so only wake it while the "Change Key"
        /// field is open.
        /// </summary>
        private void Update()
        {
            if (_sleeping) return;

            var changedKey = false;
            var key = KeyCode.None;

            // This process checks every possible key for input until one is found.
            foreach (KeyCode code in System.Enum.GetValues(typeof(KeyCode)))
                // Save KeyCode so that we can print it.
                if (Input.GetKeyDown(code))
                {
                    changedKey = true;
                    key = code;
                    break;
                }

            // No key this frame leaves the button awake and the field open until a key is pressed.
            if (changedKey)
            {
                // Setting values in question.
                PlayerPrefs.SetInt(Control, (int) key);
                // The in-memory map is updated too, so the new key applies without a restart.
                GameInputManager.SetKeyMap(Control, key);

                // Closes the "Change Key" field.
                _controlBackground.SetActive(false);

                // Changes the in-game text to the changed key.
                _text.text = key.ToString();

                // Forces this script to sleep until "OnClick_ChangeControl" gets called.
                _sleeping = true;
            }
        }

        public void OnClick_ChangeControl()
        {
            // This method is called by the UI to change the button to allow for changing controls.

            _sleeping = false;
            // The background stays open until Update captures a key; there is no cancel path here.
            _controlBackground.SetActive(true);
        }

        /// <summary>
        /// Reset first, then save the default back to PlayerPrefs so the next session also starts
        /// with the default.
        /// </summary>
        public void ResetControl()
        {
            GameInputManager.ResetKey(Control);
            PlayerPrefs.SetInt(Control, (int) GameInputManager.GetKeyCode(Control));
            _text.text = GameInputManager.GetKeyCode(Control).ToString();
        }
    }
}
