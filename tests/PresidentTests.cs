using System.Collections.Generic;
using System.Linq;
using Card_Games;
using Card_Games.President;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Table;

namespace Tests
{
    public class PresidentTests
    {
        private readonly Play _p = new Play();
        private string[] _all = { "a", "b", "c" };

        private PresidentHandler H(string player = "a") => _p.Find<PresidentHandler>(player, "President");

        private CardPlayer P(string player, string name) => H(player).Players.Find(x => x?.Name == name);

        // The seat part that every machine shows for that player.
        private string Seat(string name, string part) => Assert.Single(_all.Select(v =>
            _p.Text(v, $"Seat {H(v).Players.IndexOf(P(v, name)) + 1} {part}").Replace('\n', ' ')).Distinct());

        private string[] Seats() => H().Order.Select(s => H().Players[s].Name).ToArray();

        // Deals with the deck stacked and waits for the deal; returns the seats' names in Order.
        private string[] Deal(string button, params string[] hands)
        {
            Stack(_p, button, "", hands);
            _p.Do("a wait 9");
            return Seats();
        }

        private void Put(string player, string cards) =>
            _p.Do(cards.Split(' ').Select(c => $"{player} click {Name(c)}").Append($"{player} click Play").ToArray());

        // Whether the play button would take that selection; the selection is undone after.
        private bool Can(string player, string cards)
        {
            var clicks = cards.Split(' ').Select(c => $"{player} click {Name(c)}").ToArray();
            _p.Do(clicks);
            var can = _p.Find<Button>(player, "Play").interactable;
            _p.Do(clicks);
            return can;
        }

        // The player plays a set of each value, three cards each; the others pass the first.
        private void Dump(string player, string values, params string[] passing)
        {
            Put(player, Of(values[..1]));
            foreach (var other in passing)
                _p.Do($"{other} click Pass");
            foreach (var v in values[1..])
                Put(player, Of(v.ToString()));
        }

        // The names of the cards in that player's hand, as seen on the viewer's machine.
        private IEnumerable<string> Hand(string viewer, string name) =>
            P(viewer, name).Hand.Select(x => x.Suit == ESuit.Jokers ? "Joker" : x.Value + " of " + x.Suit);

        // The higher ranks' exchange: each picks his first k cards and gives them.
        private string[] Gives(params (string v, int k)[] picks) => picks.SelectMany(g =>
            Hand(g.v, g.v).Distinct().Take(g.k).Select(x => $"{g.v} click {x}").Append($"{g.v} click Give")).ToArray();

        private bool Holds(string name, string cards) => _all.All(v =>
        {
            var hand = Hand(v, name).ToList();
            return cards.Split(' ').All(c => hand.Remove(Name(c)));
        });

        private int Middle(string player) => _p.Machine(player).FindAll<Card>().Count() - H(player).Players.Sum(x => x.Hand.Count);

        private string Turn() => Assert.Single(_all, v => _p.Find<Button>(v, "Pass").gameObject.activeInHierarchy);

        [Fact]
        public void GameFromDealToRanksThenTheExchange()
        {
            _p.Room("President", _all);
            var n = Deal("Start", Of("345678"), Of("9TJQKA"));
            string a = n[0], b = n[1], c = n[2];
            Assert.Equal(new[] { "18 Cards", "18 Cards", "Neutral" }, new[] { Seat(a, "Cards"), Seat(c, "Cards"), Seat(c, "Rank") });
            Assert.Equal(a, Turn());
            Dump(a, "345678", b, c);
            Dump(b, "9TJQKA", c);
            Assert.Equal(new[] { "President", "Neutral", "Scum" }, new[] { Seat(a, "Result"), Seat(b, "Result"), Seat(c, "Result") });
            Assert.Equal(new[] { true, false }, new[] { "a", "b" }.Select(v => _p.Find<Button>(v, "New Game").gameObject.activeInHierarchy));
            // the next game: b's queen of clubs leads, towards a's queen of spades; the Scum's two best cards go
            // to the President, who chooses two to give back
            Assert.Equal(new[] { b, a, c }, Deal("New Game", "X1 X2", "3h 4h Qs"));
            Assert.Equal(new[] { "President", "Scum" }, new[] { Seat(a, "Rank"), Seat(c, "Rank") });
            _p.Do($"{a} click Three of Hearts");
            Assert.False(_p.Find<Button>(a, "Give").interactable);
            _p.Do($"{a} click Four of Hearts", $"{a} click Give", "a wait 2");
            Assert.True(Holds(a, "X1 X2") && Holds(c, "3h 4h") && Seat(a, "Cards") == "18 Cards");
            // his hand, kept in President order, ends with his Two and the jokers
            Assert.Equal(new[] { "Two of Spades", "Joker", "Joker" }, _p.Machine(a).FindAll<Button>()
                .Where(x => x.transform.parent.name == "Hand").OrderBy(x => x.transform.localPosition.x).Select(x => x.name).TakeLast(3));
            Assert.Equal(b, Turn());
            // d joins while play goes the other way round; a new game seats all four alike on every machine
            _p.Connect("d");
            _p.Do("d click table", "a wait 1");
            _p.Cmd("a", "new");
            _p.Do("a wait 9");
            Assert.All(new[] { "a", "b", "c", "d" }, v => Assert.Equal(new[] { 0, 3, 1, 2 }, H(v).Order));
        }

        [Fact]
        public void ConsoleCommands()
        {
            _p.Room("President", _all);
            var n = Deal("Start", Of("345678"), Of("9TJQKA"));
            string a = n[0], b = n[1], c = n[2];
            Assert.Contains("- more: toggles additional ranks.", _p.Cmd("a", "help"));
            // more ranks: President and Scum exchange three cards
            Assert.Equal("Changed the number of ranks.", _p.Cmd("a", "more"));
            Dump(a, "345678", b, c);
            Dump(b, "9TJQKA", c);
            var next = Deal("New Game", "X1 X2", "3h 4h 5h");
            _p.Do($"{a} click Three of Hearts", $"{a} click Four of Hearts");
            Assert.False(_p.Find<Button>(a, "Give").interactable);
            _p.Do($"{a} click Five of Hearts", $"{a} click Give", "a wait 2");
            Assert.True(Holds(a, "X1 X2") && Holds(c, "3h 4h 5h"));
            Assert.Equal(next[0], Turn());
            Assert.Equal("Skipped the current player.", _p.Cmd("a", "skip"));
            Assert.Equal(next[1], Turn());
            // a new game with two packs
            Assert.Equal("Changed the number of packs used.", _p.Cmd("a", "double"));
            Assert.Equal("Started a new game.", _p.Cmd("a", "new"));
            _p.Do("a wait 12");
            Assert.Equal(new[] { "36 Cards", "Neutral" }, new[] { Seat(c, "Cards"), Seat(c, "Rank") });
            Assert.Equal("Invalid arguments.", _p.Cmd("a", "skip now"));
            Assert.Equal("Unknown command name.", _p.Cmd("a", "fold"));
        }

        [Fact]
        public void MoreRanksMidGameLeaveAHigherScumWithoutMinister()
        {
            _all = new[] { "a", "b", "c", "d", "e", "f" };
            _p.Room("President", _all);
            var n = Deal("Start", Of("345"), Of("678"), Of("9TJ"), Of("QKA"), "3c 4c 5c 6c 7c 8c 9c Tc Jc");
            Dump(n[0], "345", n[1..]);
            Dump(n[1], "678", n[2..]);
            Dump(n[2], "9TJ", n[3..]);
            _p.Cmd("a", "more");
            Dump(n[3], "QKA", n[4..]);
            Put(n[4], "3c");
            _p.Do($"{n[5]} click Pass");
            foreach (var c in "456789TJ")
                Put(n[4], c + "c");
            Assert.Equal(new[] { "President", "VicePres", "Neutral", "HigherScum", "HighScum", "Scum" }, n.Select(x => Seat(x, "Result")));
            // the exchange goes on without a Minister for the Higher Scum
            Deal("New Game");
            Assert.DoesNotContain("Exception", _p.Logged(Gives((n[0], 3), (n[1], 2)).Append("a wait 2").ToArray()));
            Turn();
        }

        [Fact]
        public void PlayButtonTakesOnlyWhatIsPlayable()
        {
            _p.Room("President", _all);
            var n = Deal("Start", "3h 4h 5h 5d X1 2h", "4d 6h 6d 5s 2d", "6s 5c 2s X2");
            string a = n[0], b = n[1], c = n[2];
            // a new trick: any number of one value, jokers joining it
            Assert.False(_p.Find<Button>(a, "Play").interactable);
            Assert.Equal(new[] { true, false, true, true, true, true },
                new[] { "3h", "3h 4h", "5h 5d", "5h 5d X1", "X1", "2h" }.Select(x => Can(a, x)));
            Put(a, "5h");
            // as many cards as the trick, of its value or higher; a joker or a Two closes it
            Assert.Equal(new[] { false, true, false, true, true }, new[] { "4d", "6h", "6h 6d", "5s", "2d" }.Select(x => Can(b, x)));
            Put(b, "5s");
            // the same value again: that value only, or a joker
            Assert.Equal(new[] { false, true, false, true }, new[] { "6s", "5c", "2s", "X2" }.Select(x => Can(c, x)));
            Assert.False(_p.Find<Button>(c, "Play").interactable);
        }

        [Fact]
        public void TricksCloseAndFourOfAKindReverses()
        {
            _p.Room("President", _all);
            var n = Deal("Start", "3h 7h 7s 5h 5d", "2d 4d 5s 5c 9h 9d 9s 9c", "X2 7c 7d 6h 6d 6s 6c Jh Jd Js Jc");
            string a = n[0], b = n[1], c = n[2];
            // a Two, then a lone joker, close the trick: the middle is cleared and the closer leads
            Put(a, "3h");
            Put(b, "2d");
            Assert.Equal((0, b), (Middle("a"), Turn()));
            Put(b, "4d");
            Put(c, "X2");
            Assert.Equal((0, c), (Middle("a"), Turn()));
            // one value again and again: passing keeps the player in; the fourth single closes
            Put(c, "7c");
            Put(a, "7h");
            _p.Do($"{b} click Pass");
            Assert.True(P("a", b).IsPlaying);
            Put(c, "7d");
            Assert.Equal(3, Middle("a"));
            Put(a, "7s");
            Assert.Equal((0, a), (Middle("a"), Turn()));
            // the second pair closes
            Put(a, "5h 5d");
            Put(b, "5s 5c");
            Assert.Equal((0, b), (Middle("a"), Turn()));
            // four of a kind reverses: lower sets from now on
            Put(b, "9h 9d 9s 9c");
            Assert.Equal(new[] { true, false }, new[] { "6h 6d 6s 6c", "Jh Jd Js Jc" }.Select(x => Can(c, x)));
        }

        [Fact]
        public void FinishingOnATwoMakesAScum()
        {
            _p.Room("President", _all);
            var n = Deal("Start", Of("345672"), Of("9TJQKA"));
            Dump(n[0], "345672", n[1], n[2]);
            Dump(n[1], "9TJQKA", n[2]);
            Assert.Equal(new[] { "Scum", "President", "Neutral" }, n.Select(x => Seat(x, "Result")));
        }

        private string Deck(string v) => string.Join(" ", H(v).Players.Select(x => x.Name + ":" + string.Join(",", x.Hand.Select(c => $"{c.Uid}{c.Value}{c.Suit}"))));

        [Fact]
        public void AJoinerSitsOutAsScumThenIsDealtIn()
        {
            _p.Room("President", _all);
            _p.Connect("d");
            var n = Deal("Start", Of("A", "hdsc") + " " + Of("KQJT") + " 9h 9d", Of("876524"));
            string a = n[0], b = n[1], c = n[2];
            // four of a kind turns play downward; d joins when a is out, and is ranked Scum all the same
            Put(a, Of("A", "hdsc"));
            _p.Do($"{b} click Pass", $"{c} click Pass", $"{a} click Pass");
            Dump(a, "KQJT", b, c);
            _p.Do($"{a} click Pass");
            Put(a, "9h 9d");
            _p.Do("d click table", "a wait 1");
            Dump(b, "876524", c);
            Assert.Equal(new[] { "President", "VicePres", "HighScum", "Scum" }, n.Append("d").Select(x => Seat(x, "Result")));
            // the next game, with two packs: d's machine deals as the others do, and the exchange goes on
            _all = new[] { "a", "b", "c", "d" };
            _p.Cmd("a", "double");
            _p.Do("a click New Game", "a wait 12");
            _p.Do(Gives((a, 2), (b, 1)));
            _p.Do("a wait 2");
            Assert.All(_all, v => Assert.Equal(Deck("a"), Deck(v)));
            Assert.Equal("28 Cards", Seat("d", "Cards"));
            Turn();
        }

        [Fact]
        public void EveryClientDealsTheSameDeckToTheMaxOrderSeats()
        {
            _all = new[] { "a", "b", "c", "d" };
            _p.Start("President", _all);
            _p.Do("a wait 9");
            foreach (var v in _all)
            {
                Assert.Equal(new[] { 0, 3, 1, 2 }, H(v).Order);
                Assert.Equal(Deck("a"), Deck(v));
            }

            Assert.Equal(54, H().Players.SelectMany(x => x.Hand).Select(c => c.Uid).Distinct().Count());
            Assert.Equal(new[] { 14, 14, 13, 13 }, H().Order.Select(s => H().Players[s].Hand.Count));
            // kick: d is back in the main menu, the others deal again between three
            Assert.Equal("Kicked player d", _p.Cmd("a", "kick d"));
            _p.Do("a wait 9");
            _all = _all[..3];
            Assert.Equal(0, _p.Machine("d").Scene);
            Assert.Equal(new[] { 18, 18, 18 }, H().Players.Select(x => x.Hand.Count));
            Assert.Equal("18 Cards", Seat("a", "Cards"));
        }
    }
}
