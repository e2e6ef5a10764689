/*
 * Shows the local President hand as buttons in game order and lets the player select cards only
 * while awake. It also checks a selection against the current trick's rules. NextTurn loads those
 * rules and wakes the hand, and GiveCards sets up the card exchange between ranks. PlayCards
 * removes the selected cards and returns their Uids, and Sleep ends the turn by locking the hand
 * and clearing the selection.
 */
using System.Collections;
using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;

namespace Card_Games.President
{
    public class InteractiveCardCanvas : MonoBehaviour
    {
        /* Declarations. */
        [SerializeField] private Transform _hand;
        [SerializeField] private Button _cardTemplate;
        [SerializeField] private Button _playButton;
        [SerializeField] private Button _passButton;
        [SerializeField] private Button _giveButton;
        [SerializeField] private GameObject _newGameButton;

        public GameObject MasterConsole;

        /// <summary>
        /// Kept sorted by Strength, weakest first; Refresh lays the cards out in this order.
        /// </summary>
        private readonly List<HandCard> _cards = new List<HandCard>();
        /// <summary>
        /// While false, clicks on cards do nothing.
        /// </summary>
        private bool _awake;
        /// <summary>
        /// Number of cards this trick requires; 0 means a lead of any size.
        /// </summary>
        private int _nbPlayCards;
        private EValue _value;
        /// <summary>
        /// When set, the next play must match _value exactly.
        /// </summary>
        private bool _skip;
        private bool _ascending;
        /// <summary>
        /// Number of cards to hand over in the exchange; Refresh enables the give button only when
        /// exactly this many are selected.
        /// </summary>
        private int _nbGive;

        private const float CardGap = 30f;
        private const float Lift = 20f;

        private class HandCard
        {
            public Button Button;
            public int Value;
            public int Uid;
            public bool Selected;
        }

        /* Base functions. */
        private void Awake()
        {
            // This listener only ends the selection; the selected cards stay selected.
            _giveButton.onClick.AddListener(() =>
            {
                _awake = false;
                _giveButton.gameObject.SetActive(false);
            });
        }

        private void Start()
        {
            MasterConsole.SetActive(PhotonNetwork.IsMasterClient);
            Sleep();
        }

        /// <summary>
        /// Does all its work before the first yield, so callers can start it without waiting.
        /// </summary>
        public IEnumerator AddCard(Sprite face, int value, int uid)
        {
            Button button = Instantiate(_cardTemplate, _hand);
            button.gameObject.SetActive(true);
            button.name = face.name;
            button.GetComponent<Image>().sprite = face;
            HandCard card = new HandCard { Button = button, Value = value, Uid = uid };
            button.onClick.AddListener(() => Toggle(card));
            // Inserts before the first strictly stronger card, so equal values keep their arrival
            // order.
            int i = _cards.FindIndex(x => Strength(x.Value) > Strength(value));
            _cards.Insert(i == -1 ? _cards.Count : i, card);
            Refresh();
            yield break;
        }

        /* Turn functions. */
        public void NextTurn(int nbPlayCards, EValue value, bool skip, bool ascending)
        {
            _nbPlayCards = nbPlayCards;
            _value = value;
            _skip = skip;
            _ascending = ascending;
            _awake = true;
            _playButton.gameObject.SetActive(true);
            _passButton.gameObject.SetActive(true);
            Refresh();
        }

        public bool GiveCards(PRank rank, bool moreRanks)
        {
            int r = (int) rank;
            bool higher = rank < PRank.Neutral;
            // The count falls with distance from the nearer end of the rank scale. With moreRanks,
            // an end rank gives 3, the next rank 2, the next 1, and middle ranks 0.
            _nbGive = Mathf.Max(0, (moreRanks ? 3 : 2) - Mathf.Min(r, (int) PRank.Scum - r));
            for (int i = 0; i < _cards.Count; i++)
            {
                // Lower ranks have their strongest cards, the last ones in the sorted hand, chosen
                // for them; higher ranks start with nothing selected.
                _cards[i].Selected = !higher && i >= _cards.Count - _nbGive;
            }
            // Only a higher rank with cards to give gets to choose, and only then does the method
            // return false.
            _awake = higher && _nbGive > 0;
            _giveButton.gameObject.SetActive(_awake);
            Refresh();
            return !_awake;
        }

        public List<int> PlayCards()
        {
            // Played Uids come back in hand order.
            List<HandCard> played = _cards.FindAll(x => x.Selected);
            foreach (HandCard card in played)
            {
                _cards.Remove(card);
                Destroy(card.Button.gameObject);
            }
            Refresh();
            return played.ConvertAll(x => x.Uid);
        }

        public void Sleep()
        {
            _awake = false;
            _playButton.gameObject.SetActive(false);
            _passButton.gameObject.SetActive(false);
            _giveButton.gameObject.SetActive(false);
            foreach (HandCard card in _cards)
            {
                card.Selected = false;
            }
            Refresh();
        }

        public void Reset()
        {
            foreach (HandCard card in _cards)
            {
                Destroy(card.Button.gameObject);
            }
            _cards.Clear();
        }

        public void NewGame()
        {
            _newGameButton.SetActive(true);
        }

        /* Hand functions. */
        private void Toggle(HandCard card)
        {
            if (!_awake)
                return;
            card.Selected = !card.Selected;
            Refresh();
        }

        private void Refresh()
        {
            for (int i = 0; i < _cards.Count; i++)
            {
                // Cards are centred on the hand: with 5 cards, x runs -60, -30, 0, 30, 60, and
                // selected cards sit 20 higher.
                _cards[i].Button.transform.localPosition = new Vector2((i - (_cards.Count - 1) / 2f) * CardGap, _cards[i].Selected ? Lift : 0f);
            }
            _playButton.interactable = Playable();
            _giveButton.interactable = _cards.FindAll(x => x.Selected).Count == _nbGive;
        }

        private bool Playable()
        {
            List<HandCard> sel = _cards.FindAll(x => x.Selected);
            List<HandCard> vals = sel.FindAll(x => x.Value != (int) EValue.Joker);
            // Rejects an empty pick, a wrong count, or non-joker cards of differing values; jokers
            // match any value.
            if (sel.Count == 0 || (_nbPlayCards != 0 && sel.Count != _nbPlayCards) || vals.Exists(x => x.Value != vals[0].Value))
                return false;
            // Jokers alone are always playable, and Twos are playable unless the trick forces a
            // match.
            if (vals.Count == 0 || vals[0].Value == (int) EValue.Two)
                return vals.Count == 0 || !_skip;
            // A forced match needs the same value as the last play.
            if (_skip)
                return vals[0].Value == (int) _value;
            // Otherwise a free lead takes any value. If not, the raw value number must not fall
            // below _value when ascending, or rise above it when descending.
            return _nbPlayCards == 0 || (_ascending ? vals[0].Value >= (int) _value : vals[0].Value <= (int) _value);
        }

        // President order: Three lowest, then up to Ace, Two, Joker.
        private static int Strength(int value)
        {
            // Value 1 gives 0, value 12 gives 11 and value 0 gives 12; a joker keeps its own
            // number.
            return value == (int) EValue.Joker ? value : (value + 12) % 13;
        }
    }
}
