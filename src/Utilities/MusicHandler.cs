using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Utilities
{
    /// <summary>
    ///     Manages the background music for the game.
    ///     <para></para>
    ///     <para></para>Plays the songs found in the "Resources/Custom Songs" folder. At this point in time, it only
    ///     processes offline files.
    ///     <para></para>
    ///     <para></para>How Music Works at the Moment:
    ///     <br />1. <c>Update()</c>: Checks once per frame if the music is playing. If not, we select the next clip.
    ///     <br />2. In "Play All" mode, we play the song selected in the Dropdown menu and move on to the next song.
    ///     <br />3. In "Loop Current" mode, the current song is looped.
    ///     <para></para>
    ///     <para></para>The music mode, the pause state and the current song are saved in PlayerPrefs.
    /// </summary>
    public class MusicHandler : MonoBehaviour
    {
        [SerializeField] private AudioSource _music;
        [SerializeField] private TMP_Dropdown _musicList;
        [SerializeField] private Button _loopMode;
        [SerializeField] private Button _playlistMode;

        private int _currentSong;
        private int _count;

        private bool _paused = true;
        [SerializeField] private TMP_Text _pauseText;

        private void Awake()
        {
            // Gets all custom songs from the "Resources" folder. (Custom Songs)
            _musicList.AddOptions(GetCustomSongs());
            _music.Pause();
            // Counted after the custom songs are added; zero makes Update do nothing.
            _count = _musicList.options.Count;

            // Load in PlayerPrefs for dropdown.
            if (PlayerPrefs.GetInt("Music Mode", 0) == 1) ChangeMode();

            // Load in PlayerPrefs for the pause state.
            if (PlayerPrefs.GetInt("Pause Music", 0) == 1) Pause();

            var song = PlayerPrefs.GetString("Current Song", "");

            if (song != "")
            {
                // Songs are matched by dropdown text, so a renamed or deleted file is not found
                // and the saved entry is cleared.
                var index = _musicList.options.FindIndex(x => x.text == song);

                // Something went wrong, avert the issue.
                if (index == -1)
                {
                    PlayerPrefs.DeleteKey("Current Song");
                    // Returning here skips loading a clip; Update loads from _currentSong, which
                    // is still 0.
                    return;
                }

                // Valid song.
                _currentSong = index;
                // Resources.Load takes the path relative to Resources with no extension, which is
                // why GetCustomSongs strips extensions.
                _music.clip = Resources.Load<AudioClip>("Custom Songs/" + _musicList.options[_currentSong].text);
                _musicList.value = _currentSong;
            }
        }

        private void Update()
        {
            // We don't want to spam the song changer if the music is playing.
            if (_count == 0 || _music.isPlaying || _paused) return;

            // An interactable loop button means "Play All" mode is active (see ChangeMode).
            if (_loopMode.interactable)
            {
                // Plays the current song of the playlist.
                _musicList.value = _currentSong;
                _music.clip = Resources.Load<AudioClip>("Custom Songs/" + _musicList.options[_currentSong].text);
                _music.Play();
            }
            else
            {
                // We want to avoid reloading the clip to reduce lag.
                if (_music.clip == null || _music.clip.name != _musicList.options[_currentSong].text)
                    _music.clip = Resources.Load<AudioClip>("Custom Songs/" + _musicList.options[_currentSong].text);

                _music.Play();
            }

            // Loops the song list.
            if (_loopMode.interactable) _currentSong = (_currentSong + 1) % _musicList.options.Count;
        }

        // Helper method used to get all custom songs.
        private static List<string> GetCustomSongs()
        {
            var songs = new List<string>();
            var assetsPath = new DirectoryInfo(Application.dataPath);

            // Custom Songs could have been altered between sessions.
            if (!Directory.Exists(assetsPath.FullName + "/Resources/Custom Songs"))
            {
                Directory.CreateDirectory(assetsPath.FullName + "/Resources/Custom Songs");
                return new List<string>();
            }

            // Gets all mp3, wav, and ogg files and removes the extension.
            foreach (var path in Directory.GetFiles(assetsPath.FullName + "/Resources/Custom Songs", "*.mp3"))
                songs.Add(path.Remove(path.Length - 4, 4)
                    .Remove(0, (assetsPath.FullName + "/Resources/Custom Songs/").Length));

            foreach (var path in Directory.GetFiles(assetsPath.FullName + "/Resources/Custom Songs", "*.wav"))
                songs.Add(path.Remove(path.Length - 4, 4)
                    .Remove(0, (assetsPath.FullName + "/Resources/Custom Songs/").Length));

            foreach (var path in Directory.GetFiles(assetsPath.FullName + "/Resources/Custom Songs", "*.ogg"))
                songs.Add(path.Remove(path.Length - 4, 4)
                    .Remove(0, (assetsPath.FullName + "/Resources/Custom Songs/").Length));

            // Sorted by name so dropdown indices follow the same order across sessions.
            songs.Sort();
            return songs;
        }

        /// <summary>
        ///     Used as a UI callback. Changes how music plays between "Loop Current" and "Play All".
        /// </summary>
        public void ChangeMode()
        {
            // Loop Current
            if (_loopMode.interactable)
            {
                _loopMode.interactable = false;
                _playlistMode.interactable = true;
                _music.loop = true;
                PlayerPrefs.SetInt("Music Mode", 1);
                return;
            }

            // Play All
            _loopMode.interactable = true;
            _playlistMode.interactable = false;
            _music.loop = false;
            PlayerPrefs.SetInt("Music Mode", 0);
        }

        /// <summary>
        /// Toggles between paused and playing, updating the button label and the saved "Pause
        /// Music" value.
        /// </summary>
        public void Pause()
        {
            // Toggles music.
            if (!_paused)
            {
                _music.Pause();
                _paused = true;
                _pauseText.text = "Resume / Enable";
                PlayerPrefs.SetInt("Pause Music", 0);
                return;
            }

            _music.UnPause();
            _paused = false;
            _pauseText.text = "Pause / Disable";
            PlayerPrefs.SetInt("Pause Music", 1);
        }

        /// <summary>
        ///     Used as a UI callback. Changes the current song to the one selected in the dropdown.
        /// </summary>
        public void SetMusic()
        {
            // Stopping lets Update start the newly selected song on the next frame.
            _currentSong = _musicList.value;
            _music.Stop();
            PlayerPrefs.SetString("Current Song", _musicList.options[_currentSong].text);
        }
    }
}
