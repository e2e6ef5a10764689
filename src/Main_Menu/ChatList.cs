/*
 * Shows a scrolling chat made of ChatListing rows under _content, keeping at most 25 rows and
 * dropping the oldest first. In public mode, pressing Return sends the typed text to every client
 * through the ReceiveMessage RPC, and each client adds the line when it arrives. In the other mode
 * the text and the reply from ParseCommand.CheckCommand are added only on this client. Photon room
 * callbacks add yellow notices for joins and leaves and an orange notice for game changes.
 * Nicknames, room names and message text are escaped before display.
 */
using System;
using System.Collections.Generic;
using Photon.Pun;
using Photon.Realtime;
using ExitGames.Client.Photon;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Utilities;

namespace Main_Menu
{
    public class ChatList : MonoBehaviourPunCallbacks
    {
        [SerializeField] private PhotonView _photonView;
        
        [SerializeField] private Transform _content;
        [SerializeField] private ChatListing _chatListing;
        [SerializeField] private TMP_InputField _message;

        private readonly List<ChatListing> _listings = new List<ChatListing>();

        public bool IsPublicChat;

        #region MonoBehavior Functions

        private void Start()
        {
            // Only the non-public chat, which answers typed commands, shows the help hint at
            // start.
            if (!IsPublicChat)
            {
                AddMessage("",
                    "Type 'help' for a list of commands.", false);
            }
        }

        private void Update()
        {
            // Acts only on the frame Return goes down, and only when the field holds text, so an
            // empty field sends nothing.
            if (!Input.GetKeyDown(KeyCode.Return) || _message.text == "")
                return;
            
            //only send massage to chat list, affect all client
            if (IsPublicChat)
            {
                // RpcTarget.All includes the sender, so the sender's own line also arrives through
                // ReceiveMessage instead of being added here.
                _photonView.RPC("ReceiveMessage", RpcTarget.All, _message.text);
            }
            else
            {
                //only me
                AddMessage("", _message.text, true);
                // The room's "Game" custom property is passed to the command parser. The typed
                // line is added first so that the reply shows beneath it.
                AddMessage("", 
                    ParseCommand.CheckCommand(_photonView, _message.text, (string) PhotonNetwork.CurrentRoom.CustomProperties["Game"]), false);
            }
            // The field is cleared and focused again so the next line can be typed without
            // clicking.
            _message.text = "";
            _message.ActivateInputField();
        }

        #endregion

        #region Publlic Functions

        public override void OnPlayerEnteredRoom(Player newPlayer)
        {
            AddMessage("", $"<b><color=yellow>{EscapeRichText(newPlayer.NickName)} joined the room.</color></b>", false);
        }

        public override void OnPlayerLeftRoom(Player otherPlayer)
        {
            AddMessage("", $"<b><color=yellow>{EscapeRichText(otherPlayer.NickName)} left the room.</color></b>", false);
        }

        public void WelcomeMessage()
        {
            AddMessage("", $"<b><color=yellow>Entered the room {EscapeRichText(PhotonNetwork.CurrentRoom.Name)}.</color></b>",
                false);
        }

        [PunRPC]
        private void ReceiveMessage(string message, PhotonMessageInfo info)
        {
            Player sender = info.Sender;
            if (sender == null)
                return;
            // Both the nickname and the text are escaped so neither can open TextMeshPro tags. The
            // master client's lines get the red name styling in ChatListing.
            AddMessage(EscapeRichText(sender.NickName), EscapeRichText(message), sender.IsMasterClient);
        }

        private static string EscapeRichText(string text)
        {
            // Each "<" is wrapped in noparse, so "a<b>" becomes "a<noparse><</noparse>b>" and no
            // tag opens. Null becomes an empty string.
            return text == null ? "" : text.Replace("<", "<noparse><</noparse>");
        }

        /// <summary>
        /// An empty sender is used for system notices, which ChatListing shows without a name
        /// prefix.
        /// </summary>
        public void AddMessage(string sender, string message, bool isMaster)
        {
            // add entry to the chat list
            ChatListing listing = Instantiate(_chatListing, _content.transform);
            if (listing != null)
            {
                listing.SetMessageInfo(sender, message, isMaster);
                _listings.Add(listing);
            }

            //checks if too much
            while (_listings.Count > 25)
            {
                // Example: adding a 26th row removes _listings[0], the oldest row, and leaves 25.
                ChatListing first = _listings[0];
                _listings.RemoveAt(0);
                Destroy(first.gameObject);
            }
        }

        public void ClearChat()
        {
            foreach (ChatListing listing in _listings)
                Destroy(listing.gameObject);
            _listings.Clear();
        }

        public override void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged)
        {
            base.OnRoomPropertiesUpdate(propertiesThatChanged);

            foreach (System.Collections.DictionaryEntry entry in propertiesThatChanged)
            {
                // Only the "Game" key raises a notice. Other changed properties are ignored, and
                // the loop stops at the first match.
                if ((entry.Key as string) == "Game")
                {
                    AddMessage("", $"<b><color=orange>Changed game to {EscapeRichText((string) entry.Value)}.</color></b>", false);
                    break;
                }
            }
        }

        #endregion
    }
}
