/*
 * UI panel for one seat: a turn border, panel shading and a turn sound, with setup and reset left
 * to each game.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Card_Games
{
    public abstract class PlayerInfo : MonoBehaviour
    {
        public TMP_Text Nickname;
        public GameObject EmoteObject;
        public GameObject WhiteBorder;
        [SerializeField] private Image _panel;
        [SerializeField] private AudioSource _turnSound;

        public void ToggleTurnBorder(bool state)
        {
            WhiteBorder.SetActive(state);
        }

        public void ChangeColor(float amount)
        {
            // An amount of 0 gives white, 1 gives black, and 0.25 gives a light grey of 0.75.
            _panel.color = new Color(1 - amount, 1 - amount, 1 - amount);
        }

        public void PlayTurnSound()
        {
            _turnSound.Play();
        }

        public abstract void Init(params object[] args);
        public abstract void Remove();
        public abstract void ResetInfo();
    }
}
