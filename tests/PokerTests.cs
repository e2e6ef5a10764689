using System.Collections.Generic;
using System.Linq;
using Card_Games;
using Card_Games.Poker;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Card_Games.Poker.HandCheck.HandCode;

namespace Tests
{
    public class PokerTests
    {
        private readonly Play _p = new Play();
        private static readonly string[] All = { "a", "b", "c" };

        private PokerHandler H(string player = "a") => _p.Find<PokerHandler>(player, "Poker");

        private PokerPlayer P(string player, string name) => (PokerPlayer) H(player).Players.Find(x => x?.Name == name);

        // The seat part that every machine shows for that player (null when hidden).
        private string Seat(string name, string part)
        {
            var shown = All.Where(v => H(v) != null).Select(v =>
            {
                var text = _p.Find<TMP_Text>(v, $"Seat {H(v).Players.IndexOf(P(v, name)) + 1} {part}");
                return text.gameObject.activeInHierarchy ? text.text.Replace('\n', ' ') : null;
            }).Distinct();
            return Assert.Single(shown);
        }

        private string Shown(string name) => Assert.Single(All.Select(v => _p.Text(v, name)).Distinct());

        // Deals with the deck stacked; returns the playing seats' names in turn order, the dealer last.
        private string[] Deal(string button, string board, params string[] hands)
        {
            Table.Stack(_p, button, board, hands);
            _p.Do("a wait 2");
            return Seats();
        }

        private string[] Seats() => H().Order.Where(s => H().Players[s].IsPlaying).Select(s => H().Players[s].Name).ToArray();

        [Fact]
        public void HandFromDealToShowdownThenGameOverAndRestart()
        {
            _p.Room("Poker", All);
            var n = Deal("Start", "Ah Kh Qh Jh Th", "2c 3d", "2d 3c", "7s 8s");
            string x = n[0], y = n[1], z = n[2];
            Assert.Equal(new[] { "Bid : 0", "Bid : 50", "Bid : 100", "Dealer" },
                new[] { Seat(x, "Bid"), Seat(y, "Bid"), Seat(z, "Bid"), Seat(z, "Dealer") });
            // each sees his own two cards only
            foreach (var v in All)
                Assert.Equal(P(v, v).Hand, _p.Machine(v).FindAll<Card>().Where(c => c.GetComponent<SpriteRenderer>().sprite.name != "Back"));
            // x calls, y raises by the last bid, z folds, x calls; then checks through the river: the board ties x and y
            _p.Do($"{x} click Bid", $"{y} pick Bid Amount 1", $"{y} click Bid", $"{z} click Fold", $"{x} click Bid", "a wait 3");
            Assert.Equal("Current Pot : 500 Tokens", Shown("Pot"));
            for (var i = 0; i < 3; i++)
                _p.Do($"{x} click Bid", $"{y} click Bid", "a wait 3");
            Assert.Equal(new[] { "Tokens : 10 050", "Tokens : 10 050", "Tokens : 9 900", "Quint", "Winner", "Winner", null },
                new[] { Seat(x, "Tokens"), Seat(y, "Tokens"), Seat(z, "Tokens"), Seat(x, "Bid"), Seat(x, "Winner"), Seat(y, "Winner"), Seat(z, "Winner") });
            Assert.False(_p.Find<Button>("b", "Next Hand").gameObject.activeInHierarchy);
            // the next hand: the dealer moves on; all go all-in and x's kings take the whole pot
            Assert.Equal(new[] { y, z, x }, Deal("Next Hand", "2c 7d 9s Jh Kc", "Jd Js", "9h 9d", "Ks Kd"));
            _p.Do($"{y} pick Bid Amount 999", $"{y} click Bid", $"{z} click Bid", $"{x} click Bid", "a wait 12");
            Assert.Equal(new[] { "Tokens : 30 000", "Tokens : 0", "Tokens : 0", "Trips" },
                new[] { Seat(x, "Tokens"), Seat(y, "Tokens"), Seat(z, "Tokens"), Seat(y, "Bid") });
            // the game over, and the master's restart gives everyone 10 000 again
            _p.Do("a click Next Hand");
            Assert.Equal(x + " has won!", Shown("Game Winner"));
            _p.Do("a click Restart", "a wait 2");
            Assert.False(_p.Find<Transform>("b", "End Game").gameObject.activeSelf);
            Assert.Equal(new[] { "Tokens : 10 000", "Tokens : 9 950", "Tokens : 9 900" }, Seats().Select(s => Seat(s, "Tokens")).ToArray());
        }

        [Fact]
        public void AJoinDealsAgainAndALeaverKeepsTheTurnOnIt()
        {
            _p.Room("Poker", All);
            _p.Connect("d");
            var n = Deal("Start", "");
            // d joins as the flop is drawn: every machine deals the new hand, and shows its eight cards only
            _p.Do($"{n[0]} click Bid", $"{n[1]} click Bid", $"{n[2]} click Bid", "d click table", "a wait 4");
            Assert.All(All.Append("d"), v => Assert.Equal(8, _p.Machine(v).FindAll<Card>().Count()));
            // one seated before the small blind leaves while the small blind is on turn: the call is still his
            n = Seats();
            _p.Do($"{n[0]} click Bid", $"{n[1]} click Bid");
            _p.Cmd("a", "kick " + (n[0] == "a" ? n[1] : n[0]));
            _p.Do($"{n[2]} click Bid");
            Assert.Equal(new[] { "Bid : 100", "Tokens : 9 900" }, new[] { Seat(n[2], "Bid"), Seat(n[3], "Tokens") });
            // the first seat leaves: before the raiser, after a raise from the last seat, and on his turn on the flop;
            // then the last seat leaves while the seat before it is on turn;
            // each time the flop is shown once the players left have answered the last raise, and the next seat opens it
            void Bid(params int[] seats) => _p.Do(seats.Select(s => $"{n[s]} click Bid").ToArray());
            void Raise(int s) => _p.Do($"{n[s]} pick Bid Amount 1", $"{n[s]} click Bid");
            _p.Connect("e");
            var leaver = "e";
            for (var k = 0; k < 4; k++)
            {
                _p.Do($"{leaver} click table", "a wait 4");
                n = Seats();
                leaver = n[k == 3 ? 3 : 0];
                if (k == 0)
                {
                    Bid(0);
                    Raise(1);
                }
                else if (k == 1)
                {
                    Bid(0, 1, 2);
                    Raise(3);
                    Bid(0);
                }
                else
                    Bid(k == 2 ? new[] { 0, 1, 2, 3 } : new[] { 0, 1 });
                _p.Do("a wait 3", $"{leaver} key Escape", $"{leaver} click Exit", $"{leaver} click Leave Room", $"{leaver} click Yes");
                Bid(k == 0 ? new[] { 2, 3 } : k == 1 ? new[] { 1, 2 } : k == 3 ? new[] { 2 } : new int[0]);
                _p.Do("a wait 3");
                var opener = n[k == 3 ? 0 : 1];
                Assert.Equal((3, true), (_p.Machine(opener).FindAll<Card>().Count(c => c.GetComponent<SpriteRenderer>().sprite.name != "Back") - 2,
                    _p.Find<Button>(opener, "Bid").gameObject.activeInHierarchy));
            }
        }

        [Fact]
        public void ConsoleCommands()
        {
            _p.Start("Poker", All);
            _p.Do("a wait 2");
            Assert.Contains("- set <player> <amount>: set a player's tokens.", _p.Cmd("a", "help"));
            Assert.Equal("Set tokens of b to 500", _p.Cmd("a", "SET b 500"));
            Assert.Equal("Tokens : 500", Seat("b", "Tokens"));
            Assert.Equal("Added 1500 tokens to b", _p.Cmd("a", "add b 1500"));
            Assert.Equal("Tokens : 2 000", Seat("b", "Tokens"));
            Assert.Equal("Removed 2500 tokens from b", _p.Cmd("a", "remove b 2500"));
            Assert.Equal("Tokens : 0", Seat("b", "Tokens"));
            var n = Seats();
            Assert.Equal("Folded the current player.", _p.Cmd("a", "fold"));
            Assert.True(All.All(v => !P(v, n[0]).IsPlaying && P(v, n[0]).Hand.Count == 0));
            // the turn passes on, over b who has no tokens
            Assert.Equal(n[1] == "b" ? n[2] : n[1], Assert.Single(All, v => _p.Find<Button>(v, "Fold").gameObject.activeInHierarchy));
            Assert.Equal("Started a new game.", _p.Cmd("a", "new"));
            _p.Do("a wait 2");
            Assert.Equal(30000 - 150, All.Sum(v => P("a", v).Tokens));
            Assert.Equal("Kicked player c", _p.Cmd("a", "kick c"));
            Assert.Equal(0, _p.Machine("c").Scene);
            Assert.Equal(new PokerPlayer[2], new[] { "a", "b" }.Select(v => P(v, "c")));
            Assert.Equal("Unknown command name.", _p.Cmd("a", "dance"));
            Assert.Equal("Invalid arguments.", _p.Cmd("a", "set b ten"));
            Assert.Equal("Invalid command syntax.", _p.Cmd("a", "kick \"c"));
        }

        [Fact]
        public void AllInCallIsCappedAndABrokePlayerSitsOut()
        {
            _p.Room("Poker", All);
            var n = Deal("Start", "2c 7d 9s Jh Kc", "Ks Kd", "9h 9d", "Jd Js");
            string x = n[0], y = n[1], z = n[2];
            _p.Cmd("a", $"set {z} 5000");
            _p.Do($"{x} pick Bid Amount 999", $"{x} click Bid", $"{y} click Fold");
            // z, with 5 000 left, may only call x's 10 000 with all his tokens
            Assert.Equal(("5 000", 0f), (_p.Text(z, "Bid Text"), _p.Find<Slider>(z, "Bid Amount").maxValue));
            _p.Do($"{z} click Bid", "a wait 12");
            Assert.Equal(new[] { "Tokens : 15 150", "Tokens : 9 950", "Tokens : 0" },
                new[] { Seat(x, "Tokens"), Seat(y, "Tokens"), Seat(z, "Tokens") });
            // z sits out: no cards, greyed, no blind; x deals and y pays the 50
            _p.Do("a click Next Hand", "a wait 2");
            Assert.Equal(new[] { "Bid : 100", "Bid : 50", null, "Dealer" }, new[] { Seat(x, "Bid"), Seat(y, "Bid"), Seat(z, "Bid"), Seat(x, "Dealer") });
            Assert.True(All.All(v => P(v, z).Hand.Count == 0 && !P(v, z).IsPlaying));
            Assert.Equal(0.7f, _p.Find<Image>("a", $"Seat {H().Players.IndexOf(P("a", z)) + 1}").color.r, 3);
            _p.Do($"{y} click Bid");
            Assert.True(_p.Find<Button>(x, "Bid").gameObject.activeInHierarchy);
        }

        // HandCheck.CheckWinner on cards made on a machine: each hand is two cards against the board.
        private static List<int> Winners(string board, List<HandCheck.HandCode> best, params string[] hands)
        {
            var m = new Machine("cards");
            Card[] Make(string cards) => m.Run(() => cards.Split(' ').Select(c =>
            {
                var card = new GameObject(c).AddComponent<Card>();
                (card.Suit, card.Value) = ((ESuit) (Table.Code(c) / 13), (EValue) (Table.Code(c) % 13));
                return card;
            }).ToArray());
            var players = hands.Select(h => h == null ? null : new PokerPlayer(h, h, 0) { Hand = Make(h.TrimStart('-')).ToList(), IsPlaying = h[0] != '-' });
            return HandCheck.CheckWinner(players.ToList<CardPlayer>(), Make(board), best);
        }

        [Fact]
        public void HandCheckRanksHandsUpToStraightFlush()
        {
            var best = new List<HandCheck.HandCode>();
            // each hand beats the ones before it
            string[] low = { "2c 3d", "Kd 5c", "Jd 9c", "7c 7s", "8c Td", "Ah 2h" }, high = { "3h 5h", "Ts Td", "2s 2h", "Kh 9h" };
            for (var k = 1; k <= low.Length; k++)
                Assert.Equal(new[] { k - 1 }, Winners("4h 7h 9h Jc Ks", best, low[..k]));
            for (var k = 1; k <= high.Length; k++)
                Assert.Equal(new[] { k - 1 }, Winners("2c 2d Th Jh Qh", best, high[..k]));
            Assert.Equal(new[] { High, Pair, DoublePair, Trips, Straight, Flush }, best.Skip(15).Take(6));
            Assert.Equal(new[] { Flush, Full, Quads, Quint }, best.Skip(27));
            // A-2-3-4-5 is the lowest straight, 10 to Ace the highest, and Q-K-A-2-3 none
            best.Clear();
            Assert.Equal(new[] { 2 }, Winners("Ah 2d 3c 4s 9h", best, "5d Kc", "Qc Kd", "5c 6d"));
            Assert.Equal(new[] { 1 }, Winners("Ah 2d 3c Qs Kd", best, "4h 9c", "Jc Th"));
            Assert.Equal(new[] { Straight, High, Straight, High, Straight }, best);
        }

        [Fact]
        public void HandCheckKickersAndTies()
        {
            var best = new List<HandCheck.HandCode>();
            Assert.Equal(new[] { 0 }, Winners("Kh Kd 7c 4s 2h", best, "Ac 3d", "Qc Jd"));      // pair: kicker
            Assert.Equal(new[] { 0 }, Winners("Ah Ad 8c 5s 3h", best, "8d 2c", "5d Kc"));      // two pairs: second pair first
            Assert.Equal(new[] { 1 }, Winners("Ah Ad 8c 8s 3h", best, "Qc Jd", "Kc 2d"));      // two pairs: then kicker
            Assert.Equal(new[] { 0 }, Winners("9h 9d 5c 5s 2h", best, "9c 2d", "5d Ac"));      // full: the three first
            Assert.Equal(new[] { 0 }, Winners("Ah 9h 6h 3c 2d", best, "Kh 4h", "Qh Jh"));      // flush: every card
            Assert.Equal(new[] { 0, 1 }, Winners("Ah Kh Qd Js 9c", best, "2c 3d", "4c 5d"));   // the best five only
            best.Clear();
            // a null seat and one not playing get Unknown and never win
            Assert.Equal(new[] { 2, 3 }, Winners("Ah 2d 3c 4s 9h", best, null, "-5c 6d", "5d Kc", "5h Kd"));
            Assert.Equal(new[] { Unknown, Unknown, Straight, Straight }, best);
        }
    }
}
