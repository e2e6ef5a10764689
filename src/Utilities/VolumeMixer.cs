using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace Utilities
{
    /// <summary>
    ///     Links in-game mixer with the UI for volume controls.
    ///     <para></para>
    ///     <para></para>View <a href="https://docs.unity3d.com/Manual/AudioMixerOverview.html">Unity's Documentation</a> for
    ///     more explanation.
    ///     <para></para>
    ///     <para></para>Turn:
    ///     <br />Start: We load the stored PlayerPrefs values for each volume segment: Master, SFX, and Music.
    ///     <br />We also call each function to update the mixer and the UI to keep track of values.
    ///     <br />
    ///     <para></para>ChangeMasterVolume: Public. Called by UI for MasterVolume's <see cref="Slider" />.
    ///     <br />It changes the volume of the master channel.
    ///     <para></para>
    ///     <para></para>ChangeSfxVolume: Public. Called by UI for SfxVolume's <see cref="Slider" />.
    ///     <br />It changes the volume of the SFX channel.
    ///     <para></para>
    ///     <para></para>ChangeMusicVolume: Public. Called by UI for MusicVolume's <see cref="Slider" />.
    ///     <br />It changes the volume of the music channel.
    /// </summary>
    /// <remarks>
    ///     See also: <see cref="MusicHandler" /> (plays the music).
    /// </remarks>
    public class VolumeMixer : MonoBehaviour
    {
        [SerializeField] private AudioMixer _mixer;

        [SerializeField] private Slider _masterVolume;
        [SerializeField] private Slider _sfxVolume;
        [SerializeField] private Slider _musicVolume;

        [SerializeField] private TMP_Text _masterVolumeText;
        [SerializeField] private TMP_Text _sfxVolumeText;
        [SerializeField] private TMP_Text _musicVolumeText;

        private void Start()
        {
            // Sliders store whole numbers 0..; missing values default to 75.
            _masterVolume.value = PlayerPrefs.GetInt("Master Volume", 75);
            _sfxVolume.value = PlayerPrefs.GetInt("SFX Volume", 75);
            _musicVolume.value = PlayerPrefs.GetInt("Music Volume", 75);
            // Applies the loaded values to the mixer and labels; setting the slider value alone
            // may not trigger these handlers.
            ChangeMasterVolume();
            ChangeMusicVolume();
            ChangeSfxVolume();
        }

        /// <summary>
        ///     Changes the volume of the master channel.
        ///     <para></para>
        ///     <para></para>Used when a new action takes place from the UI, to change the volume of the mixer based off the UI
        ///     slider.
        /// </summary>
        public void ChangeMasterVolume()
        {
            _masterVolumeText.text = "Master Volume: " + (int) _masterVolume.value;
            PlayerPrefs.SetInt("Master Volume", (int) _masterVolume.value);
            // dB = 20*log10((v+0.0075)/75)+3. For v=75 this is about 3 dB, for 7.5 about -17 dB,
            // and for 0 it is log10(0.0001)*20+3 = -77 dB. The 0.0075 keeps the log finite at 0.
            _mixer.SetFloat("Master Volume", Mathf.Log10((_masterVolume.value + 0.0075f) / 75) * 20 + 3);
        }

        /// <summary>
        ///     Changes the volume of the SFX channel.
        ///     <para></para>
        ///     <para></para>See <c>ChangeMasterVolume()</c> for an explanation.
        /// </summary>
        public void ChangeSfxVolume()
        {
            _sfxVolumeText.text = "Sound Effects: " + (int) _sfxVolume.value;
            PlayerPrefs.SetInt("SFX Volume", (int) _sfxVolume.value);
            // The "SFX Volume" parameter name must match an exposed parameter on the mixer.
            _mixer.SetFloat("SFX Volume", Mathf.Log10((_sfxVolume.value + 0.0075f) / 75) * 20 + 3);
        }

        /// <summary>
        ///     Changes the volume of the Music channel.
        ///     <para></para>
        ///     <para></para>See <c>ChangeMasterVolume()</c> for an explanation.
        /// </summary>
        public void ChangeMusicVolume()
        {
            _musicVolumeText.text = "Music Volume: " + (int) _musicVolume.value;
            PlayerPrefs.SetInt("Music Volume", (int) _musicVolume.value);
            // The "Music Volume" parameter name must match an exposed parameter on the mixer.
            _mixer.SetFloat("Music Volume", Mathf.Log10((_musicVolume.value + 0.0075f) / 75) * 20 + 3);
        }
    }
}
