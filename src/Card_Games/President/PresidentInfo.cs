/*
 * A player's seat panel shows the name, rank, card count and a winner banner. Init places the
 * panel and its emote at the seat given by the seat number. Seats follow the layout
 * PresidentHandler.GetPos uses for cards: bottom seats 0, 2, 6, top seats 1, 3, 7, and the sides 4
 * and 5. Layout is applied only once per panel, because it flips child positions in place.
 */
using TMPro;
using UnityEngine;

namespace Card_Games.President
{
    public class PresidentInfo : PlayerInfo
    {
        /* Declarations. */
        [SerializeField]
        private TMP_Text _rank = null;
        [SerializeField]
        private GameObject _winner = null;
        [SerializeField]
        private TMP_Text _winnerText = null;
        [SerializeField]
        private TMP_Text _nbCards = null;
        
        /// <summary>
        /// x: side offset of top and bottom panels, y: their height, z: side offset of side panels.
        /// </summary>
        private readonly Vector3 _infoPos = new Vector3(90f, 122.75f, 235.1f);
        
        /// <summary>
        /// Set after the first layout, since a second pass would flip the top-seat children back.
        /// </summary>
        private bool _posInit = false;
        private const float CardNumberPos = 97.5f;
        private const float EmotePos = 44.5f;
        
        /* Base functions. */
        public void ToggleWinner(bool state, string rank)
        {
            _winner.gameObject.SetActive(state);
            _winnerText.text = rank;
        }
        
        /// <summary>
        /// args are the nickname, a PRank and the seat number. Text is refreshed on every call;
        /// position only on the first one.
        /// </summary>
        public override void Init(params object[] args)
        {
            gameObject.SetActive(true);
            Nickname.text = (string) args[0];
            _rank.text = RankToString((PRank) args[1]);
            _nbCards.text = "0\nCards";

            if (_posInit)
            {
                return;
            }

            _posInit = true;
            
            Vector2 emotePos = EmoteObject.transform.localPosition;
            switch ((int) args[2])
            {
                case 0:
                case 2:
                case 6:
                    // Bottom seats: x is -1, +1 or 0 times 90 for seats 0, 2, 6; the emote is
                    // mirrored toward the table's centre.
                    transform.position = new Vector2(((int) args[2] == 2 ? 1 : ((int) args[2] == 0 ? -1 : 0)) * _infoPos.x, -_infoPos.y);
                    
                    EmoteObject.transform.localPosition =
                        new Vector2(((int) args[2] == 2 ? -1 : ((int) args[2] == 0 ? 1 : 0)) * emotePos.x, emotePos.y);
                    
                    return;
                case 1:
                case 3:
                case 7:
                    transform.position = new Vector2(((int) args[2] == 3 ? -1 : ((int) args[2] == 1 ? 1 : 0)) * _infoPos.x, _infoPos.y);
                    
                    EmoteObject.transform.localPosition =
                        new Vector2(((int) args[2] == 3 ? 1 : ((int) args[2] == 1 ? -1 : 0)) * emotePos.x, -emotePos.y);
                    
                    // Top seats flip the winner banner's and card counter's local y, so they sit
                    // toward the centre of the table.
                    foreach (Transform t in _winner.GetComponentsInChildren<Transform>())
                    {
                        t.localPosition = new Vector2(0, -t.localPosition.y);
                    }
                    _nbCards.transform.localPosition = new Vector2(0, -_nbCards.transform.localPosition.y);
                    return;
                case 4:
                case 5:
                    // Seat 4 is on the right and seat 5 on the left; the card counter and emote
                    // sit on the side toward the centre.
                    transform.position = new Vector2(((int) args[2] == 4 ? 1 : -1) * _infoPos.z, 0);
                    
                    EmoteObject.transform.localPosition = new Vector2((int) args[2] == 4 ? -EmotePos : EmotePos, 0);
                    
                    _nbCards.transform.localPosition = new Vector2((int) args[2] == 4 ? -CardNumberPos : CardNumberPos, 0);
                    return;
                default:
                    return;
            }
        }
        
        public void UpdateCards(int nbCards)
        {
            _nbCards.text = $"{nbCards}\nCards";
        }

        public void UpdateRank(PRank rank)
        {
            _rank.text = RankToString(rank);
        }
        
        private static string RankToString(PRank rank)
        {
            // Any rank not listed, Neutral included, shows as "Neutral".
            return rank switch
            {
                PRank.President => "President",
                PRank.VicePres => "Vice President",
                PRank.Minister => "Minister",
                PRank.HigherScum => "Higher Scum",
                PRank.HighScum => "High Scum",
                PRank.Scum => "Scum",
                _ => "Neutral"
            };
        }

        public override void Remove()
        {
            WhiteBorder.SetActive(false);
            _winner.SetActive(false);
            gameObject.SetActive(false);
            Nickname.text = "Name";
        }

        public override void ResetInfo()
        {
            ToggleTurnBorder(false);
            ToggleWinner(false, "Neutral");
        }
    }
}
