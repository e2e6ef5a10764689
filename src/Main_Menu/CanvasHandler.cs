using Photon.Pun;
using Photon.Realtime;
using TMPro;
using UnityEngine;

namespace Main_Menu
{
    /// <summary>
    ///     Deals with control handling between UI elements for menu and room.
    ///     <para></para>
    ///     <para></para>Turn:
    ///     <br />Update: Updates the _numberOfPlayers text every second.
    ///     <br />OnConnectedToMaster: Joins the lobby if we're not already in it.
    ///     <br />OnJoinedLobby: Called when we join the Lobby. This closes the login UI and opens the Room UI.
    ///     <br />OnJoinedRoom: Called when we join a room. This closes the Room UI and opens the GameRoom UI.
    ///     <br />OnLeftRoom: Called when we leave the GameRoom. Clears player and chat and reopens Room UI.
    ///     <br />OnClick_ToggleOptions: Close and open the options, this is a button press from the options menus.
    /// </summary>
    public class CanvasHandler : MonoBehaviourPunCallbacks
    {
        [SerializeField] private Canvas _nameCanvas;
        [SerializeField] private GameObject _background;
        [SerializeField] private Canvas _roomCreationCanvas;
        [SerializeField] private Canvas _currentRoomCanvas;
        [SerializeField] private Canvas _optionsCanvas;

        [SerializeField] private RoomList _roomList;
        [SerializeField] private PlayerList _playerList;
        [SerializeField] private ChatList _chatList;

        [SerializeField] private TMP_Text _numberOfPlayers;
        /// <summary>
        /// Starts at 1 so the first player count appears one second after connecting.
        /// </summary>
        private float _timer = 1;

        private void Update()
        {
            // Change number of players every second.
            if (!PhotonNetwork.IsConnected) return;

            _timer -= Time.deltaTime;

            // Refreshes the text about once a second rather than every frame.
            if (_timer < 0)
            {
                _timer = 1;
                _numberOfPlayers.text = "Currently in game\n[ " + PhotonNetwork.CountOfPlayers + " ]";
            }
        }

        public override void OnConnectedToMaster()
        {
            Debug.Log("Connected!");

            // Join the lobby if we're not already in it.
            if (!PhotonNetwork.InLobby) PhotonNetwork.JoinLobby();
        }

        public override void OnJoinedLobby()
        {
            Debug.Log("Joined lobby");

            // Close the "Username" field and open the room creation field.
            _nameCanvas.gameObject.SetActive(false);
            _background.SetActive(true);
            _roomCreationCanvas.gameObject.SetActive(true);

            // Create initial custom properties.
            PhotonNetwork.LocalPlayer.CustomProperties["Theme"] = 0;
        }

        public override void OnJoinedRoom()
        {
            Debug.Log("Joined room");

            // Clear and close create room stuff and open the current room UI.
            _roomList.ClearRooms();
            _roomCreationCanvas.gameObject.SetActive(false);
            _currentRoomCanvas.gameObject.SetActive(true);

            // Get all players in the room.
            if (PhotonNetwork.IsConnected && PhotonNetwork.CurrentRoom != null &&
                PhotonNetwork.CurrentRoom.Players != null)
            {
                // The button and welcome message come before adding players, and the list is
                // rebuilt from the room's current players.
                _playerList.UpdateButton();
                _chatList.WelcomeMessage();

                foreach (var player in PhotonNetwork.CurrentRoom.Players) _playerList.AddPlayer(player.Value);
            }
        }

        public override void OnLeftRoom()
        {
            // Clears room state so rejoining a room does not show old players or chat.
            _playerList.ClearPlayers();
            _chatList.ClearChat();
            _currentRoomCanvas.gameObject.SetActive(false);
            _roomCreationCanvas.gameObject.SetActive(true);
        }

        public void OnClick_ToggleOptions()
        {
            // Toggles based on activeSelf, so one button can both open and close the options.
            _optionsCanvas.gameObject.SetActive(!_optionsCanvas.gameObject.activeSelf);
        }
    }
}
