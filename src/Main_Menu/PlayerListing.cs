/*
 * Shows one player's nickname with rich text off, so tags in the name stay literal. It keeps that
 * Player so other scripts can match rows by UserId. The row's Button, enabled only through
 * EnableButton, lets the master client kick the player with CloseConnection.
 */
using Photon.Realtime;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Main_Menu
{
    //Script to handle what get displayed in the player list text for each player
    public class PlayerListing : MonoBehaviour
    {
        [SerializeField] private TMP_Text _text;
        
        private Button _button;
        public Player Player { private set;  get; }

        public void SetPlayerInfo(Player player)
        {
            Player = player;
            _text.richText = false;
            _text.text = Player.NickName;
        }

        #region MonoBehavior Functions

        private void Awake()
        {
            _button = GetComponent<Button>();
        }

        #endregion

        #region Publlic Functions

        public void OnClick_KickPlayer()
        {
            // Kicking is allowed only on the master client.
            if (PhotonNetwork.IsMasterClient)
            {
                PhotonNetwork.CloseConnection(Player);
            }
        }

        public void EnableButton()
        {
            _button.enabled = true;
        }

        #endregion
    }
}
