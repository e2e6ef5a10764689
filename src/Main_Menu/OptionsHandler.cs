/*
 * Handles the options panel: card theme, nickname, a music submenu, resetting preferences and the
 * frame-rate cap. The fps dropdown maps to Application.targetFrameRate and the "fps" pref. The
 * last option means -1, and any other option's number is the text before its first space. Return
 * closes the music submenu first, and closes the whole panel only when the submenu is already
 * closed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using Photon.Pun;

namespace Main_Menu  
{
    public class OptionsHandler : MonoBehaviour
    {
        [SerializeField] private Image _icon;
        [SerializeField] private Sprite[] _icons;
        [SerializeField] private TMP_InputField _nickName;
        [SerializeField] private GameObject _musicMenu;
        [SerializeField] private GameObject _noMusic;
        [SerializeField] private TMP_Dropdown _musicList;
        [SerializeField] private GameObject _resetMenu;
        [SerializeField] private TMP_Dropdown _fps;

        private void Start()
        {
            int val = PlayerPrefs.GetInt("fps", 120);
            // Example: a saved 60 selects the first option whose text contains "60". A saved value
            // of 0 or below selects the last option. If no option text contains the number,
            // FindIndex returns -1.
            _fps.value = val <= 0 ? _fps.options.Count - 1 :_fps.options.FindIndex(x => x.text.Contains(val.ToString()));
        }

        private void OnEnable()
        {
            _nickName.text = PhotonNetwork.NickName;
            _musicMenu.SetActive(false);
            // The no-music notice shows only when the music list has no options.
            _noMusic.SetActive(_musicList.options.Count == 0);
        }

        public void SetTheme(TMP_Dropdown theme)
        {
            // The dropdown index picks the sprite, so _icons needs at least as many entries as the
            // dropdown has options.
            _icon.sprite = _icons[theme.value];
            PlayerPrefs.SetInt("Card Theme", theme.value);
        }

        public void SetName()
        {
            // An empty name is ignored and the previous nickname stays in effect.
            if (_nickName.text != "")
            {
                PhotonNetwork.NickName = _nickName.text;
                PlayerPrefs.SetString("Nickname", _nickName.text);
            }
        }

        public void ShowMusicMenu()
        {
            _musicMenu.SetActive(true);
        }

        public void OnClick_Return()
        {
            if (_musicMenu.activeSelf)
            {
                _musicMenu.SetActive(false);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        public void OnClick_ToggleReset()
        {
            _resetMenu.SetActive(!_resetMenu.activeSelf);
        }

        public void OnClick_ResetPref()
        {
            // Deletes every saved pref, including the nickname, fps, room settings and game
            // choice.
            PlayerPrefs.DeleteAll();
            OnClick_ToggleReset();
        }

        public void OnValueChanged_UpdateFps()
        {
            // Example: an option whose first word is "60" gives 60, and the last option gives -1.
            int fps = _fps.value == _fps.options.Count-1 ? -1 : int.Parse(_fps.options[_fps.value].text.Split(' ')[0]);
            Application.targetFrameRate = fps;
            PlayerPrefs.SetInt("fps", fps);
        }
    }
}
