/*
 * Drives one seat's info panel: token and bid labels, dealer and winner markers, and the best-hand
 * label after a showdown, all called from PokerHandler by seat index. Init places the panel with
 * the same seat layout as PokerHandler.GetPos. It mirrors child objects for top and side seats
 * only once, since those mirrors negate positions and a second call would undo them.
 */
using TMPro;
using UnityEngine;

namespace Card_Games.Poker
{
    public class PokerInfo : PlayerInfo
    {
        [SerializeField] private TMP_Text _tokens;
        [SerializeField] private TMP_Text _currentBid;
        [SerializeField] private GameObject _dealerToken;
        [SerializeField] private GameObject _bidText;
        [SerializeField] private GameObject _winner;

        /// <summary>
        /// x and y place top and bottom panels and z the side seats; _tokenPos is the dealer marker
        /// offset on side seats.
        /// </summary>
        private readonly Vector3 _infoPos = new Vector3(90, 122.75f, 235.1f);
        private readonly Vector2 _tokenPos = new Vector2(-58, 37);

        private const float BidPos = 97f;
        private const float EmotePos = 44.5f;
        private bool _posInit;

        public void UpdateTokens(int tokens)
        {
            _tokens.text = "Tokens : " + Utilities.FormatNum.Format((uint) tokens);
        }

        /// <summary>
        /// Side seats 4 and 5 put the amount on a second line.
        /// </summary>
        public void UpdateBid(int bid, int pos)
        {
            if (pos is 4 or 5)
                _currentBid.text = "Bid :\n" + Utilities.FormatNum.Format((uint) bid);
            else
                _currentBid.text = "Bid : " + Utilities.FormatNum.Format((uint) bid);
        }

        /// <summary>
        /// Turning on passes 0 to ChangeColor and turning off passes 0.3; the starting text follows
        /// UpdateBid's line-break rule.
        /// </summary>
        public void ToggleBid(bool state, int pos)
        {
            _currentBid.gameObject.SetActive(state);
            _currentBid.text = state ? "Bid :" + (pos is 4 or 5 ? "\n0" : " 0") : "";
            ChangeColor(state ? 0f : 0.3f);
        }

        public void ToggleDealer(bool state)
        {
            _dealerToken.SetActive(state);
        }

        public void ToggleWinner(bool state)
        {
            _winner.gameObject.SetActive(state);
        }

        public void ShowBest(HandCheck.HandCode code)
        {
            // Reuses the bid label; every code prints its enum name except DoublePair, which gets
            // a space.
            _currentBid.text = code == HandCheck.HandCode.DoublePair ? "Double Pair" : code.ToString();
        }

        /// <summary>
        /// args are the name, the token count and the seat number used by the switch below.
        /// </summary>
        public override void Init(params object[] args)
        {
            gameObject.SetActive(true);
            _dealerToken.SetActive(false);
            ToggleBid(false, (int) args[2]);

            Nickname.text = (string) args[0];
            // args[1] holds a boxed int, so it is unboxed as int before the uint cast.
            _tokens.text = "Tokens : " + Utilities.FormatNum.Format((uint) (int) args[1]);

            // Later calls only refresh the name, tokens and bid state.
            if (_posInit)
                return;
            _posInit = true;

            var emotePos = (Vector2) EmoteObject.transform.localPosition;
            switch ((int) args[2])
            {
                case 0 or 2 or 6:
                    var x = (int) args[2] == 0 ? -1 : (int) args[2] == 2 ? 1 : 0;
                    // Example: seat 2 gives x = 1, so the panel sits at (90, -122.75) and the
                    // emote's x is negated.
                    transform.position = new Vector2(x * _infoPos.x, -_infoPos.y);

                    var localX = (int) args[2] == 2 ? -1 : (int) args[2] == 0 ? 1 : 0;
                    EmoteObject.transform.localPosition = new Vector2(localX * emotePos.x, emotePos.y);
                    break;


                case 1 or 3 or 7:
                    var y = (int) args[2] == 3 ? -1 : (int) args[2] == 1 ? 1 : 0;
                    transform.position = new Vector2(y * _infoPos.x, _infoPos.y);

                    // Top seats move the dealer marker, bid text and winner children to the
                    // opposite side.
                    _dealerToken.transform.localPosition = -_dealerToken.transform.localPosition;
                    _bidText.transform.localPosition = -_bidText.transform.localPosition;
                    var localY = (int) args[2] == 3 ? 1 : (int) args[2] == 1 ? -1 : 0;
                    EmoteObject.transform.localPosition = new Vector2(localY * emotePos.x, -emotePos.y);

                    foreach (var child in _winner.GetComponentsInChildren<Transform>())
                        child.localPosition = new Vector2(0f, -child.localPosition.y);
                    break;


                case 4 or 5:
                    transform.position = new Vector2(((int) args[2] == 4 ? 1 : -1) * _infoPos.z, 0);

                    _dealerToken.transform.localPosition =
                        ((int) args[2] == 4 ? 1 : -1) * _tokenPos;

                    _bidText.transform.localPosition =
                        new Vector2(((int) args[2] == 4 ? 1 : -1) * -BidPos, 0);

                    EmoteObject.transform.localPosition =
                        new Vector2(((int) args[2] == 4 ? -1 : 1) * EmotePos, 0);

                    break;
            }
        }

        /// <summary>
        /// Remove hides a seat that left and resets its name label; ResetInfo hides a panel between
        /// games.
        /// </summary>
        public override void Remove()
        {
            _dealerToken.SetActive(false);
            WhiteBorder.SetActive(false);
            _winner.SetActive(false);

            gameObject.SetActive(false);
            Nickname.text = "Name";
        }

        public override void ResetInfo()
        {
            ToggleBid(false, 0);
            ToggleDealer(false);
            ToggleTurnBorder(false);
            ToggleWinner(false);
            gameObject.SetActive(false);
        }
    }
}
