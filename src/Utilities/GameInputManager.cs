using System.Collections.Generic;
using System;
using UnityEngine;

namespace Utilities
{
    /// <summary>
    ///     Used to manage keymapping and other types of general input.
    ///     <para></para>
    ///     <para></para>Used for any InputButtons. This is how we manage global keycodes.
    ///     <para></para>
    ///     <para></para>Turn:
    ///     <br />Static Constructor: Calls <c>InitializeDictionary()</c> when this script is loaded.
    ///     <br />InitializeDictionary: Creates the dictionary of values, used to store all keycodes.
    ///     <br />GetKeyCode: Public, returns the <see cref="KeyCode"/> currently mapped to the given control.
    ///     <br />SetKeyMap: Public, sets the value of the keycode, changing the key without changing the input manager.
    /// </summary>
    /// <remarks>See also: <see cref="ControlOptionButton"/> (where we alter and read controls).</remarks>
    public static class GameInputManager
    {
        private static Dictionary<string, KeyCode> _keyMapping;
        private static readonly string[] KeyMaps;
        /// <summary>
        /// Defaults[i] is the default key for KeyMaps[i]; both arrays must stay the same length and
        /// order.
        /// </summary>
        private static readonly KeyCode[] Defaults;

        static GameInputManager()
        {
            KeyMaps = new[]
            {
                "Action", "Jump", "Forward", "Backward", "Left", "Right", "Down", "Menu", "FreeCam"
            };

            Defaults = new[]
            {
                KeyCode.Mouse0, KeyCode.Space,
                KeyCode.W, KeyCode.S, KeyCode.A, KeyCode.D, KeyCode.LeftShift,
                KeyCode.M,
                KeyCode.F
            };

            // Called before any of this class' methods.
            InitializeDictionary();
        }

        private static void InitializeDictionary()
        {
            _keyMapping = new Dictionary<string, KeyCode>();

            // Gather all stored key codes in PlayerPrefs.
            for (var i = 0; i < KeyMaps.Length; i++)
                // Assigns all control keys with PlayerPrefs and default values.
                // PlayerPrefs may not hold the key yet, so we give a default value.
                _keyMapping.Add(KeyMaps[i], (KeyCode) PlayerPrefs.GetInt(KeyMaps[i], (int) Defaults[i]));
        }

        /// <summary>
        /// An unknown control name throws KeyNotFoundException from the dictionary.
        /// </summary>
        public static KeyCode GetKeyCode(string keyMap)
        {
            return _keyMapping[keyMap];
        }

        /// <summary>
        /// Only changes the in-memory map; callers save to PlayerPrefs themselves.
        /// </summary>
        public static void SetKeyMap(string keyMap, KeyCode key)
        {
            // Debug to identify when a key is given, but there's no matching key.
            if (!_keyMapping.ContainsKey(keyMap)) throw new ArgumentException("Invalid KeyMap in SetKeyMap: " + keyMap);

            _keyMapping[keyMap] = key;
        }

        public static bool GetKeyDown(string keyMap)
        {
            return Input.GetKeyDown(_keyMapping[keyMap]);
        }

        public static bool GetKey(string keyMap)
        {
            return Input.GetKey(_keyMapping[keyMap]);
        }

        /// <summary>
        /// Returns -1, 0 or 1; holding both opposing keys gives 0. Any name other than Horizontal
        /// or Vertical uses Jump minus Down.
        /// </summary>
        public static int GetAxis(string axisName)
        {
            // Handle custom axis.
            if (axisName == "Horizontal") return (GetKey("Right") ? 1 : 0) - (GetKey("Left") ? 1 : 0);

            if (axisName == "Vertical") return (GetKey("Forward") ? 1 : 0) - (GetKey("Backward") ? 1 : 0);

            return (GetKey("Jump") ? 1 : 0) - (GetKey("Down") ? 1 : 0);
        }

        /// <summary>
        /// An unknown control name matches nothing and leaves the map unchanged.
        /// </summary>
        public static void ResetKey(string control)
        {
            for (var i = 0; i < KeyMaps.Length; i++)
                if (control == KeyMaps[i])
                {
                    _keyMapping[control] = Defaults[i];
                    return;
                }
        }
    }
}
