/*
 * Ranks poker hands. Each playing seat's own cards plus the shared cards are tried in every
 * five-card combination. Each combination is scored as one int whose order matches hand strength,
 * and the seats with the highest score win.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Card_Games.Poker
{
    public static class HandCheck
    {
        public enum HandCode { Unknown, High, Pair, DoublePair, Trips, Straight, Flush, Full, Quads, Quint }

        /// <summary>
        /// Adds every seat's best hand to best (Unknown when not playing) and returns the seats
        /// with the strongest hand, several on a tie.
        /// </summary>
        public static List<int> CheckWinner(List<CardPlayer> players, Card[] river, List<HandCode> best)
        {
            var winners = new List<int>();
            // Because top starts at 0, a table with no scored seat returns no winners.
            var top = 0;
            for (var i = 0; i < players.Count; i++)
            {
                var score = players[i] != null && players[i].IsPlaying ? Best(players[i].Hand.Concat(river).ToList()) : 0;
                // The hand code always sits in bits 20 and up, so the shift recovers it; seats not
                // playing give Unknown.
                best.Add((HandCode) (score >> 20));
                // A higher score drops the earlier winners, and an equal one is added, so tied
                // seats share the win.
                if (score > top)
                {
                    top = score;
                    winners.Clear();
                }

                if (score == top && score != 0)
                    winners.Add(i);
            }

            return winners;
        }

        private static int Best(List<Card> cards)
        {
            var best = 0;
            // Every subset of the cards is tried by bitmask; 7 cards give 128 masks, 21 of them
            // with five cards. Fewer than five cards score 0.
            for (var m = 0; m < 1 << cards.Count; m++)
            {
                var hand = cards.Where((_, i) => (m >> i & 1) == 1).ToList();
                if (hand.Count == 5)
                    best = Math.Max(best, Score(hand));
            }

            return best;
        }

        // The code in bits 20+, then the deciding values, most important first, 4 bits each.
        private static int Score(List<Card> hand)
        {
            // Bigger groups come first, then higher values, so a full house lists its triple's
            // value before its pair's, and kickers come last in falling order.
            var groups = hand.GroupBy(x => (int) x.Value).OrderByDescending(g => g.Count())
                .ThenByDescending(g => g.Key).ToList();
            var values = groups.Select(g => g.Key).ToList();
            var first = groups[0].Count();
            var second = groups.Count > 1 ? groups[1].Count() : 0;
            var flush = hand.All(x => x.Suit == hand[0].Suit);
            // Five distinct values spanning 4 make a straight. The set 12, 3, 2, 1, 0 also counts,
            // with 3 as its top value.
            var straight = values.Count == 5 && (values[0] - values[4] == 4 || values[0] == 12 && values[1] == 3);
            if (straight)
                values = new List<int> { values[0] - values[4] == 4 ? values[0] : 3 };

            var code = straight && flush ? HandCode.Quint
                : first == 4 ? HandCode.Quads
                : first == 3 && second == 2 ? HandCode.Full
                : flush ? HandCode.Flush
                : straight ? HandCode.Straight
                : first == 3 ? HandCode.Trips
                : first == 2 && second == 2 ? HandCode.DoublePair
                : first == 2 ? HandCode.Pair
                : HandCode.High;
            // Each value is shifted in 4 bits after the code, then the result is padded so the
            // code lands at bit 20; a straight with top value 7 gives (5 << 4 | 7) << 16.
            return values.Aggregate((int) code, (s, v) => s << 4 | v) << 4 * (5 - values.Count);
        }
    }
}
