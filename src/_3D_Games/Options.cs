/*
 * In-game options menu for a Photon room. It switches between stacked canvases (main buttons,
 * rules, game options, music, controls, exit), keeps frame rate and dark mode in PlayerPrefs, and
 * handles leaving the room or quitting. Escape or OnClick_ToggleOptions opens or closes the menu
 * and always resets it to the main buttons. The OnClick_Show methods go one level deeper, and
 * OnClick_Return walks back. Leaving goes through a confirmation panel whose choice is kept in
 * _exitState. Once Photon reports the room was left, scene 0 loads.
 */
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace _3D_Games
{
    public class Options : MonoBehaviourPunCallbacks
    {
        [SerializeField] private GameObject _background;
        [SerializeField] private GameObject _optionsCanvas;
        [SerializeField] private GameObject _buttonsCanvas;
        [SerializeField] private GameObject _rulesCanvas;
        [SerializeField] private GameObject _gameOptionsCanvas;
        [SerializeField] private GameObject _controlsCanvas;
        [SerializeField] private GameObject _musicOptionsCanvas;
        [SerializeField] private GameObject _musicOptions;
        [SerializeField] private GameObject _noMusic;
        [SerializeField] private GameObject _exitCanvas;
        [SerializeField] private TMP_Dropdown _fps;
        [SerializeField] private GameObject _returnButton;
        [SerializeField] private Button _leaveButton;
        [SerializeField] private Button _exitButton;
        
        [SerializeField] private RawImage _firstBackground;
        [SerializeField] private RawImage _secondBackground;

        [SerializeField] private GameObject _leaveBackground;
        [SerializeField] private TMP_Text _leaveText;

        /// <summary>
        /// True means the confirm button quits the application; false means it leaves the room.
        /// OnClick_CheckExit sets it and OnClick_Leave reads it.
        /// </summary>
        private bool _exitState;
        
        // Dark Mode
        [SerializeField] private Toggle _darkModeToggle;
        [SerializeField] private TMP_Text _darkModeText;
        
        // Text style
        [SerializeField] private TMP_Text _volumeText;
        [SerializeField] private TMP_Text _sfxText;
        [SerializeField] private TMP_Dropdown _musicList;
        [SerializeField] private TMP_Text _musicVolumeText;

        [SerializeField] private TMP_Text _noSong1;
        [SerializeField] private TMP_Text _noSong2;

        [SerializeField] private TMP_Text _modesText;

        [SerializeField] private TMP_Text _fpsText;

        /// <summary>
        /// Mirrors the toggle and the "DarkMode" preference, where 1 is dark and 0 is light.
        /// </summary>
        private bool _isDark;

        private void Start()
        {
            // Music options appear only when the dropdown has entries. Otherwise both panels are
            // left as they are.
            if (_musicList.options.Count != 0)
            {
                _musicOptions.SetActive(true);
                _noMusic.SetActive(false);
            }
            
            // Falls back to 120 when nothing is saved. A saved value of 0 or less means no cap and
            // selects the last dropdown entry.
            int fps = PlayerPrefs.GetInt("fps", 120);

            // Other values select the first entry whose text contains the number's digits, so a
            // saved 60 picks the first label containing "60". FindIndex gives -1 if no entry
            // matches.
            _fps.value = fps <= 0 ? _fps.options.Count - 1 : _fps.options.FindIndex(x => x.text.Contains(fps.ToString()));

            _isDark = PlayerPrefs.GetInt("DarkMode", 0) == 1;
            _darkModeToggle.isOn = _isDark;
            
            // Colours are applied directly at start so the saved mode shows at once.
            DarkMode();
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                OnClick_ToggleOptions();
            }
        }

        public void OnClick_ToggleOptions()
        {
            // The background and options canvas flip together. Every sub-canvas is closed and the
            // main buttons are shown, so reopening always starts at the top level.
            _background.SetActive(!_background.activeSelf);
            _optionsCanvas.SetActive(!_optionsCanvas.activeSelf);
            _returnButton.SetActive(false);
            _rulesCanvas.SetActive(false);
            _gameOptionsCanvas.SetActive(false);
            _exitCanvas.SetActive(false);
            _musicOptionsCanvas.SetActive(false);
            _controlsCanvas.SetActive(false);
            _buttonsCanvas.SetActive(true);
        }

        /// <summary>
        /// Reads the toggle, saves the choice, then recolours the menu.
        /// </summary>
        public void OnToggle_DarkMode()
        {
            _isDark = _darkModeToggle.isOn;
            
            PlayerPrefs.SetInt("DarkMode", _isDark ? 1 : 0);

            DarkMode();
        }

        private void DarkMode()
        {
            // Dark mode uses dark grey backgrounds and white text. Light mode uses brown
            // backgrounds and black text. The first background keeps alpha 0.835 in both.
            if (_isDark)
            {
                _firstBackground.color = new Color(0.137f, 0.153f, 0.165f, 0.835f);
                _secondBackground.color = new Color(0.265f, 0.322f, 0.358f);
                
                _darkModeText.color = new Color(1f, 1, 1);
                _volumeText.color = new Color(1, 1, 1);
                _sfxText.color = new Color(1, 1, 1);
                _musicVolumeText.color = new Color(1, 1, 1);
                _noSong1.color = new Color(1, 1, 1);
                _noSong2.color = new Color(1, 1, 1);
                _modesText.color = new Color(1, 1, 1);
                _fpsText.color = new Color(1, 1, 1);
            }
            else
            {
                _firstBackground.color = new Color(0.425f, 0.357f, 0.278f, 0.835f);
                _secondBackground.color = new Color(0.745f, 0.708f, 0.643f);
                
                _darkModeText.color = new Color(0, 0, 0, 1);
                _volumeText.color = new Color(0, 0, 0, 1);
                _sfxText.color = new Color(0, 0, 0, 1);
                _musicVolumeText.color = new Color(0, 0, 0, 1);
                _noSong1.color = new Color(0, 0, 0, 1);
                _noSong2.color = new Color(0, 0, 0, 1);
                _modesText.color = new Color(0, 0, 0, 1);
                _fpsText.color = new Color(0, 0, 0, 1);
            }
        }

        public void OnValueChanged_UpdateFps()
        {
            // The last entry means uncapped and maps to -1, which Unity's targetFrameRate treats
            // as the platform default. Other entries parse the number before the first space, so
            // text beginning "144 " gives 144.
            int fps = _fps.value == _fps.options.Count - 1
                ? -1
                : int.Parse(_fps.options[_fps.value].text.Split(' ')[0]);

            Application.targetFrameRate = fps;

            // Saved so Start can restore it; a saved -1 takes Start's "0 or less" branch.
            PlayerPrefs.SetInt("fps", fps);
        }
        
        /// <summary>
        /// True asks to close the game and false asks to leave the room; the panel text follows the
        /// choice.
        /// </summary>
        public void OnClick_CheckExit(bool state)
        {
            _leaveBackground.SetActive(true);
            _exitState = state;
            _leaveText.text = "Are you sure you want to " + (state? "close the game?" : "leave the room?");
        }

        public void OnClick_GoBack()
        {
            _leaveBackground.SetActive(false);
        }

        public void OnClick_Leave()
        {
            if (_exitState)
            {
                // Both buttons are disabled so neither can be pressed again while the request is
                // pending.
                _leaveButton.interactable = false;
                _exitButton.interactable = false;
                // Disconnects from Photon before quitting the application.
                PhotonNetwork.Disconnect();
                Application.Quit();
            }
            
            else
            {
                _leaveButton.interactable = false;
                _exitButton.interactable = false;
                // Completion of the leave arrives through OnLeftRoom.
                PhotonNetwork.LeaveRoom();
            }
        }

        /// <summary>
        /// The music and controls menus replace the game options canvas; OnClick_Return brings it
        /// back.
        /// </summary>
        public void OnClick_ShowMusicMenu()
        {
            _gameOptionsCanvas.SetActive(false);
            _musicOptionsCanvas.SetActive(true);
        }
        
        public void OnClick_ShowRules()
        {
            _buttonsCanvas.SetActive(false);
            _rulesCanvas.SetActive(true);
        }

        public void OnClick_HideRules()
        {
            _rulesCanvas.SetActive(false);
            _buttonsCanvas.SetActive(true);
        }
        
        public void OnClick_ShowGameOptions()
        {
            _returnButton.SetActive(true);
            _buttonsCanvas.SetActive(false);
            _gameOptionsCanvas.SetActive(true);
        }
        
        public void OnClick_ShowControls()
        {
            _gameOptionsCanvas.SetActive(false);
            _controlsCanvas.SetActive(true);
        }

        public void OnClick_ShowExit()
        {
            _returnButton.SetActive(true);
            _buttonsCanvas.SetActive(false);
            _exitCanvas.SetActive(true);
        }

        /// <summary>
        /// Goes back one level. From music or controls it returns to game options. From any other
        /// screen it returns to the main buttons and hides the Return button.
        /// </summary>
        public void OnClick_Return()
        {
            if (_musicOptionsCanvas.activeSelf)
            {
                _musicOptionsCanvas.SetActive(false);
                _gameOptionsCanvas.SetActive(true);
                return;
            }

            if (_controlsCanvas.activeSelf)
            {
                _controlsCanvas.SetActive(false);
                _gameOptionsCanvas.SetActive(true);
                return;
            }
            
            _rulesCanvas.SetActive(false);
            _gameOptionsCanvas.SetActive(false);
            _exitCanvas.SetActive(false);
            _buttonsCanvas.SetActive(true);
            _returnButton.SetActive(false);
        }
        
        /// <summary>
        /// Photon callback after LeaveRoom. It stops this component's coroutines and loads build
        /// index 0 through Photon.
        /// </summary>
        public override void OnLeftRoom()
        {
            StopAllCoroutines();
            PhotonNetwork.LoadLevel(0);
        }
    }
}
