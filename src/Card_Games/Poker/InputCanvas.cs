/*
 * Turns a slider into a poker bid for the local player. Position 0 is the call, each step above it
 * adds a raise, and the top step is all-in.
 */
using System;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

namespace Card_Games.Poker
{
    public class InputCanvas : MonoBehaviour
    {
        [SerializeField] private GameObject _turnButtons;
        [SerializeField] private Slider _bidSlider;
        [SerializeField] private TMP_Text _bidText;
        [SerializeField] private GameObject _newGameButton;
        public GameObject MasterConsole;
        public int LastBid;

        private int _bidStep;
        private int _call;
        private int _tokens;
        private int _bid;

        private void Awake()
        {
            // The master console shows only on the master client.
            MasterConsole.SetActive(PhotonNetwork.IsMasterClient);
        }

        public void SetTurn(bool state)
        {
            _turnButtons.SetActive(state);
        }

        public void SetBidStep(int step)
        {
            _bidStep = step;
        }

        public void SetBidLimits(int currentBid, PokerPlayer player)
        {
            // The call is what the player still owes this round, capped at their tokens.
            SetLimits(Math.Min(currentBid - player.Paid, player.Tokens), player.Tokens);
        }

        private void SetLimits(int call, int tokens)
        {
            _call = call;
            _tokens = tokens;
            // Slider steps: the call, then raises of at least LastBid, the last one all-in.
            var over = tokens - call - LastBid;
            // With 100 tokens, a call of 20, LastBid 10 and step 10, over is 70, so the slider
            // runs from 0 to 8. If the call already takes every token, only position 0 remains.
            _bidSlider.maxValue = call < tokens ? 1 + (over > 0 ? (over + _bidStep - 1) / _bidStep : 0) : 0;
            _bidSlider.value = 0;
            OnValueChanged_UpdateBid(0);
        }

        public void OnValueChanged_UpdateBid(float value)
        {
            var i = Mathf.RoundToInt(value);
            // In the same example, position 1 bids 30, position 2 bids 40, and position 8 is
            // capped at 100. The long arithmetic keeps large steps from overflowing before the
            // cap.
            _bid = i == 0 ? _call : (int) Math.Min(_call + LastBid + (i - 1L) * _bidStep, _tokens);
            _bidText.text = FormatNum.Format((uint) _bid);
        }

        public int GetBid()
        {
            return _bid;
        }

        public void ResetInput()
        {
            SetTurn(false);
            SetLimits(0, 0);
        }

        public void NewGame()
        {
            _newGameButton.SetActive(true);
        }
    }
}
