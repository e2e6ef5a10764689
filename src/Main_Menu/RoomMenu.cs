/*
 * Drives the room screen: leaving, starting, and host-only settings for visibility, openness, max
 * players and game. The host picks the game from a dropdown. That writes the room's "Game" custom
 * property and the "Game" pref, then recomputes the slider minimum and the start button through
 * PlayerList. Other clients show the game as text, kept current by OnRoomPropertiesUpdate. When
 * this player becomes master client, the host controls appear and load from the room's current
 * state. Start loads the scene for the chosen game, and other clients follow because scene sync is
 * on.
 */
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Main_Menu
{
    public class RoomMenu : MonoBehaviourPunCallbacks
    {
        [SerializeField] private PlayerList _playerList;
        [SerializeField] private Button _leaveButton;
        [SerializeField] private Button _startButton;
        [SerializeField] private Button _optionsButton;
        [SerializeField] private GameObject _options;
        [SerializeField] private Toggle _isPrivate;
        [SerializeField] private Toggle _canJoin;
        [SerializeField] private Slider _maxPlayers;
        [SerializeField] private TMP_Text _nbPlayersText;
        [SerializeField] private GameObject _gameObject;
        [SerializeField] private TMP_Text _gameText;
        [SerializeField] private TMP_Dropdown _gameChoice;
        public override void OnEnable()
        {
            base.OnEnable();
            _leaveButton.interactable = true;
            // The options button exists only for the master client.
            _optionsButton.gameObject.SetActive(PhotonNetwork.IsMasterClient);
            _options.SetActive(false);
            
            //defaults room setting
            _isPrivate.isOn = !PhotonNetwork.CurrentRoom.IsVisible;
            // The can-join toggle is usable only while the room is hidden from the lobby list.
            _canJoin.interactable = _isPrivate.isOn;
            _maxPlayers.value = PhotonNetwork.CurrentRoom.MaxPlayers;
            
            //check if current user is host
            if (PhotonNetwork.IsMasterClient)
            {
                _gameObject.SetActive(false);
                _gameChoice.gameObject.SetActive(true);
                int game = _gameChoice.value;
                // Example: a saved "President" selects the option with that text. With no saved
                // pref, "Poker" is looked for.
                _gameChoice.value = _gameChoice.options.FindIndex(x => x.text == PlayerPrefs.GetString("Game", "Poker"));
                // An unchanged value does not raise a value change, so the Game property is pushed
                // here by hand.
                if (_gameChoice.value == game)
                    OnDropdownValueChanged_SetGame();
            }
            else
            {
                _gameObject.SetActive(true);
                _gameChoice.gameObject.SetActive(false);
                _gameText.richText = false;
                // Non-hosts read the game from the room property, with rich text off so the name
                // stays literal.
                _gameText.text = "Current game : " + (string) PhotonNetwork.CurrentRoom.CustomProperties["Game"];
            }
        }

        #region Publlic Functions

        public void OnClick_LeaveRoom()
        {
            _leaveButton.interactable = false;
            // The button stays disabled until OnEnable runs again.
            PhotonNetwork.LeaveRoom();
        }

        public void OnClick_StartGame()
        {
            if (PhotonNetwork.IsMasterClient)
            {
                //load the next game according to player choice
                _startButton.interactable = false;
                // Maps the game name to build scene index 1, 2 or 3. Any other value loads
                // nothing, and the start button stays non-interactable.
                switch ((string) PhotonNetwork.CurrentRoom.CustomProperties["Game"])
                {
                    case "Poker":
                        PhotonNetwork.LoadLevel(1);
                        break;
                    case "President":
                        PhotonNetwork.LoadLevel(2);
                        break;
                    case "Secret":
                        PhotonNetwork.LoadLevel(3);
                        break;
                }
            }
        }

        #endregion

        #region Photon Callbacks

        public override void OnMasterClientSwitched(Player newMasterClient)
        {
            //case the current host left
            if (newMasterClient != null && PhotonNetwork.LocalPlayer.UserId == newMasterClient.UserId)
            {
                //update room menu as new master client 
                _playerList.UpdateButton();
                _optionsButton.gameObject.SetActive(true);
                _maxPlayers.value = PhotonNetwork.CurrentRoom.MaxPlayers;
                _isPrivate.isOn = !PhotonNetwork.CurrentRoom.IsVisible;
                // The can-join toggle mirrors whether the room is open, but it stays usable only
                // while the room is hidden.
                _canJoin.isOn = PhotonNetwork.CurrentRoom.IsOpen;
                _canJoin.interactable = _isPrivate.isOn;
                _gameChoice.gameObject.SetActive(true);
                _gameObject.SetActive(false);
                // The dropdown shows the game already set on the room, not the new host's saved
                // choice; an unchanged value is pushed by hand, as in OnEnable.
                int game = _gameChoice.value;
                _gameChoice.value = _gameChoice.options.FindIndex(x =>
                    x.text == (string) PhotonNetwork.CurrentRoom.CustomProperties["Game"]);
                if (_gameChoice.value == game)
                    OnDropdownValueChanged_SetGame();
            }
        }

        public override void OnPlayerLeftRoom(Player otherPlayer)
        {
            // The player requirement comes back down to what the game needs.
            UpdateGameMaxPlayers();
        }

        #endregion

        #region Settings Handlers

        public void OnClick_ToggleOptions()
        {
            _options.SetActive(!_options.activeSelf);
        }

        public void OnToggle_UpdatePrivate()
        {
            if (!PhotonNetwork.IsMasterClient)
                return;
            
            // A hidden room drops out of the lobby list, so it can be joined only by name.
            PhotonNetwork.CurrentRoom.IsVisible = !_isPrivate.isOn;
            _canJoin.interactable = _isPrivate.isOn;
            // Changing privacy either way sets can-join back to on.
            _canJoin.isOn = true;
        }

        public void OnToggle_UpdateCanJoin()
        {
            if (!PhotonNetwork.IsMasterClient)
                return;
            
            PhotonNetwork.CurrentRoom.IsOpen = _canJoin.isOn;
        }

        public void OnDropdownValueChanged_SetGame()
        {
            string game = _gameChoice.options[_gameChoice.value].text;
            // SetCustomProperties reaches every client, and OnRoomPropertiesUpdate here and in
            // ChatList react to the "Game" key.
            PhotonNetwork.CurrentRoom.SetCustomProperties(new Hashtable() {{"Game", game}});
            // Saved so that UpdateGameMaxPlayers, which reads the pref and not the room property,
            // sees the new game.
            PlayerPrefs.SetString("Game", game);
            UpdateGameMaxPlayers();
        }

        public void UpdateMaxPlayers()
        {
            _nbPlayersText.text = ((int) _maxPlayers.value).ToString();
            // The label updates on every client, but only the master client writes MaxPlayers to
            // the room.
            if (!PhotonNetwork.IsMasterClient)
                return;
            PhotonNetwork.CurrentRoom.MaxPlayers = (byte) _maxPlayers.value;
        }
        
        public void UpdateGameMaxPlayers()
        {
            // Reads this client's own "Game" pref and sets the smallest player count that game
            // allows.
            switch (PlayerPrefs.GetString("Game"))
            {
                case "Poker":
                    _maxPlayers.minValue = 2;
                    break;
                case "President":
                    _maxPlayers.minValue = 2;
                    break;
                case "Secret":
                    _maxPlayers.minValue = 1;
                    break;
                default:
                    _maxPlayers.minValue = 2;
                    break;
            }
            // Raised to the players present, so Max Players can't go below them.
            _maxPlayers.minValue = Mathf.Max((int) _maxPlayers.minValue, PhotonNetwork.CurrentRoom.PlayerCount);
            _playerList.UpdateButton();
        }
        
        public override void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged)
        {
            base.OnRoomPropertiesUpdate(propertiesThatChanged);

            // Only the "Game" key updates the label, and the loop stops at the first match.
            foreach (System.Collections.DictionaryEntry entry in propertiesThatChanged)
            {
                if ((entry.Key as string) == "Game")
                {
                    _gameText.richText = false;
                    _gameText.text = "Current game : " + (string) entry.Value;
                    break;
                }
            }
        }

        #endregion
    }
}
