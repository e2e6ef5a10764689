/*
 * Shows a lobby room's name as plain text and its player count as "count/max", for example "3/8".
 * Clicking it joins the room by name.
 */
using Photon.Realtime;
using Photon.Pun;
using TMPro;
using UnityEngine;

namespace Main_Menu
{
    //Script to manage global rooms
    public class RoomListing : MonoBehaviour
    {
        [SerializeField] private TMP_Text _name;
        [SerializeField] private TMP_Text _players;

        public RoomInfo RoomInfo { private set; get; }

        #region Publlic Functions

        public void SetRoomInfo(RoomInfo roomInfo)
        {
            RoomInfo = roomInfo;
            _name.richText = false;
            _name.text = roomInfo.Name;
            _players.text = roomInfo.PlayerCount + "/" + roomInfo.MaxPlayers;
        }

        public void OnClick_Button()
        {
            // Reads the stored RoomInfo, so SetRoomInfo must have run before a click.
            PhotonNetwork.JoinRoom(RoomInfo.Name);
        }

        #endregion
    }
}
