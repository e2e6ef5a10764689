/*
 * Restores the saved frame rate and nickname at start. On click it saves the nickname, disables
 * the button, shows the background and connects to Photon with the project settings. Scene sync is
 * turned on so that other clients follow the master client's LoadLevel calls. On disconnect the
 * background is hidden, and the button is enabled again only if a name is typed.
 */
using TMPro;
using Photon.Realtime;
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;

namespace Main_Menu
{
    //Script to connect to the Photon Server and join game
    public class ConnectToPhoton : MonoBehaviourPunCallbacks
    {
        [SerializeField] private Button _connect;
        [SerializeField] private TMP_InputField _name;
        [SerializeField] private GameObject _background;

        private void Start()
        {
            // With no saved "fps" value the target is 120. OptionsHandler stores -1 for its last,
            // uncapped choice.
            Application.targetFrameRate = PlayerPrefs.GetInt("fps", 120);
            _name.text = PlayerPrefs.GetString("Nickname", "");
        }

        public void OnClick_Connect()
        {
            Debug.Log($"Connecting...");
            _connect.interactable = false;
            _background.SetActive(true);
            PlayerPrefs.SetString("Nickname", _name.text);
            PhotonNetwork.AutomaticallySyncScene = true;
            PhotonNetwork.NickName = _name.text;
            PhotonNetwork.ConnectUsingSettings();
            PhotonNetwork.GameVersion = Application.version;
        }

        public override void OnDisconnected(DisconnectCause cause)
        {
            Debug.Log($"Failed to connect : {cause}");
            _connect.interactable = _name.text != "";
            _background.SetActive(false);
        }
    }
}
