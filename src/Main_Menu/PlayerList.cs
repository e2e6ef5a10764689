/*
 * Keeps one PlayerListing per player in the room, matched by UserId, and sets the start button to
 * match. A join refreshes or adds a row, and a leave destroys the row. Both then set _nbPlayer to
 * the row count, raise the slider's minimum to at least that count and call UpdateButton.
 * UpdateButton hides start from non-masters. For the master it allows start only when the count
 * lies within the slider's range, and it enables kick buttons on the other players' rows.
 * ClearPlayers resets the count and the minimum to 1.
 */
using Photon.Realtime;
using Photon.Pun;
using TMPro;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Main_Menu
{
    //Script to handle which players are currently on the room 
    public class PlayerList : MonoBehaviourPunCallbacks
    {
        [SerializeField] private Transform _content;
        [SerializeField] private PlayerListing _playerListing;
        [SerializeField] private TMP_Text _text;
        [SerializeField] private Button _startButton;
        [SerializeField] private Image _startImage;
        [SerializeField] private Slider _nbPlayers;
        
        /// <summary>
        /// Number of listed players, compared against the slider bounds in UpdateButton.
        /// </summary>
        private int _nbPlayer = 1;
        private readonly List<PlayerListing> _listings = new List<PlayerListing>();

        #region Photon Callbacks

        public override void OnPlayerEnteredRoom(Player newPlayer)
        {
            //player list updated upon new join, current player function update button component
            int index = _listings.FindIndex(x => x.Player.UserId == newPlayer.UserId);
            // An existing row for the same UserId is refreshed instead of duplicated.
            if (index != -1)
                _listings[index].SetPlayerInfo(newPlayer);
            else
                AddPlayer(newPlayer);
            // The new player's entry is the one found, or else the last one, just added.
            if (PhotonNetwork.IsMasterClient)
            {
                //set button active for master client
                _listings[index != -1 ? index : _listings.Count - 1].EnableButton();
            }
            
            //change game player requirement if too few players
            _nbPlayer = _listings.Count;
            // The minimum is only raised here, never lowered. Example: with a minimum of 2, a
            // count of 3 raises it to 3, while a count of 1 leaves it at 2.
            _nbPlayers.minValue = _nbPlayer < _nbPlayers.minValue
                ? _nbPlayers.minValue
                : _nbPlayer;
            UpdateButton();
        }

        public override void OnPlayerLeftRoom(Player otherPlayer)
        {
            //player list updated upon leaving, current player function update button component
            int index = _listings.FindIndex(x => x.Player.UserId == otherPlayer.UserId);
            if (index != -1)
            {
                Destroy(_listings[index].gameObject);
                _listings.RemoveAt(index);
            }
            
            //change game player requirement if too few players
            _nbPlayer = _listings.Count;
            // As on join, the minimum is not lowered here. RoomMenu.UpdateGameMaxPlayers
            // recomputes it when a player leaves.
            _nbPlayers.minValue = _nbPlayer < _nbPlayers.minValue
                ? _nbPlayers.minValue
                : _nbPlayer;
            UpdateButton();
        }

        #endregion

        #region Publlic Functions

        public void AddPlayer(Player newPlayer)
        {
            // add entry to the room list
            PlayerListing listing = Instantiate(_playerListing, _content);
            // Only rows that were created are tracked and counted.
            if (listing != null)
            {
                listing.SetPlayerInfo(newPlayer);
                _listings.Add(listing);
            }
        }

        public void ClearPlayers()
        {
            foreach (PlayerListing listing in _listings)
                Destroy(listing.gameObject);
            _listings.Clear();
            // The count restarts at 1, which stands for the local player.
            _nbPlayer = 1;
            _nbPlayers.minValue = 1;
        }

        public void UpdateButton()
        {
            if (!PhotonNetwork.IsMasterClient)
            {
                // Disabling the Button and Image components hides start without deactivating its
                // object.
                _startButton.enabled = false;
                _startImage.enabled = false;
                _text.text = "Waiting for owner to start...";
                _text.fontSize = 18;
            }
            else
            {
                _startButton.enabled = true;
                _startImage.enabled = true;
                // Example: with a minimum of 2 and one player this shows "Waiting for other
                // players...". Two players with a range of 2 to 8 show "Start Game" at size 38.
                if (_nbPlayer < (int) _nbPlayers.minValue)
                {
                    _startButton.interactable = false;
                    _text.text = "Waiting for other players...";
                    _text.fontSize = 18;
                }
                else if (_nbPlayer > (int) _nbPlayers.maxValue)
                {
                    _startButton.interactable = false;
                    _text.text = "Too many players...";
                    _text.fontSize = 18;
                }
                else
                {
                    _startButton.interactable = true;
                    _text.text = "Start Game";
                    _text.fontSize = 38;
                }
            }

            if (PhotonNetwork.IsMasterClient)
            {
                foreach (PlayerListing listing in _listings) 
                {
                    // The local player's own row never gets its kick button. Kick buttons are only
                    // ever enabled here, never disabled.
                    if (listing.Player.UserId != PhotonNetwork.LocalPlayer.UserId)
                        listing.EnableButton();
                }
            }
        }

        #endregion
    }
}
