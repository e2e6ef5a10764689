/*
 * Writes one chat line into the TMP_Text on its own object. An empty sender shows the bare
 * message; any other sender is shown in bold, four points larger than the current font size and
 * red for the master client, followed by ": " and the message.
 */
using TMPro;
using UnityEngine;

namespace Main_Menu
{
    public class ChatListing : MonoBehaviour
    {
        private TMP_Text _text;

        public void SetMessageInfo(string sender, string message, bool isMaster)
        {
            if (sender == "")
                _text.text = message;
            else
            {
                if (isMaster)
                {
                    _text.text =
                        $"<b><size={_text.fontSize + 4}><color=red>{sender}</color></size></b>: {message}";
                }
                else
                {
                    _text.text = $"<b><size={_text.fontSize + 4}>{sender}</size></b>: {message}";
                }
            }
        }

        #region MonoBehavior Functions

        private void Awake()
        {
            _text = GetComponent<TMP_Text>();
        }

        #endregion
    }
}
