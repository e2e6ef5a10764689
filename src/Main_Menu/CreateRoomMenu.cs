/*
 * Fills the room-creation fields from PlayerPrefs at start and saves them again when a room is
 * created or a private room is joined. Create sends a Photon CreateRoom using the player count set
 * through UpdateMaxPlayers. The room publishes user ids and is hidden from the lobby list when the
 * private toggle is on. The create button stays disabled until OnCreateRoomFailed turns it back
 * on. Joining by name disables the join button until OnJoinRoomFailed, or turns it back on at once
 * if the request is not sent.
 */
using Photon.Realtime;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Main_Menu
{
    //Script to create custom rooms
    public class CreateRoomMenu : MonoBehaviourPunCallbacks
    {
        [SerializeField] private TMP_InputField _roomName;
        [SerializeField] private Toggle _isPrivate;
        [SerializeField] private Button _createRoomButton;
        [SerializeField] private Slider _maxPlayers;
        [SerializeField] private TMP_Text _nbPlayersText;
        [SerializeField] private TMP_InputField _privateRoomName;
        [SerializeField] private Button _privateRoomConnect;

        /// <summary>
        /// Follows the slider only through UpdateMaxPlayers, and CreateRoom reads this field, not
        /// the slider. It starts at 8.
        /// </summary>
        private int _nbPlayers = 8;

        #region MonoBehavior Functions

        private void Start()
        {
            //gets settings from player pref
            _roomName.text = PlayerPrefs.GetString("Room Name", "");
            _maxPlayers.value = PlayerPrefs.GetInt("Max Players", 8);
            _isPrivate.isOn = PlayerPrefs.GetInt("Private", 0) == 1;
            _privateRoomName.text = PlayerPrefs.GetString("Private Room Name", "");
        }

        public override void OnEnable()
        {
            base.OnEnable();
            // Each time the menu shows, create is allowed only when a room name is typed.
            _createRoomButton.interactable = _roomName.text != "";
        }

        #endregion

        #region Publlic Functions

        public void OnClick_CreateRoom()
        {
            //save current settings
            PlayerPrefs.SetString("Room Name", _roomName.text);
            PlayerPrefs.SetInt("Max Players", (int) _maxPlayers.value);
            PlayerPrefs.SetInt("Private", _isPrivate.isOn ? 1 : 0);
            
            //check if Photon server is connected
            if (!PhotonNetwork.IsConnected)
                return;
            
            //Create and join room
            _createRoomButton.interactable = false;
            // PublishUserId lets every client see each player's UserId, which PlayerList and
            // RoomMenu use to match players.
            RoomOptions options = new RoomOptions
            {
                MaxPlayers = (byte) _nbPlayers,
                PublishUserId = true,
                IsVisible = !_isPrivate.isOn
            };
            PhotonNetwork.CreateRoom(_roomName.text, options, TypedLobby.Default);
        }

        public void UpdateMaxPlayers()
        {
            _nbPlayers = (int) _maxPlayers.value;
            _nbPlayersText.text = _nbPlayers.ToString();
        }

        public void OnClick_JoinPrivateRoom()
        {
            PlayerPrefs.SetString("Private Room Name", _privateRoomName.text);
            _privateRoomConnect.interactable = false;
            // The button is enabled again by OnJoinRoomFailed, or here when the request is not sent (an
            // empty name or no connection), as then no callback comes.
            if (!PhotonNetwork.JoinRoom(_privateRoomName.text))
                _privateRoomConnect.interactable = true;
        }

        #endregion

        #region Photon Callbacks

        public override void OnCreatedRoom()
        {
            Debug.Log($"Created room successfully");
        }

        public override void OnCreateRoomFailed(short returnCode, string message)
        {
            Debug.Log($"Room Creation failed : {message}");
            // After a failure, the button comes back only if a room name is still typed.
            _createRoomButton.interactable = _roomName.text != "";
        }

        public override void OnJoinRoomFailed(short returnCode, string message)
        {
            _privateRoomConnect.interactable = true;
        }

        #endregion
    }
}
