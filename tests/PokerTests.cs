using System;
using System.Collections.Generic;
using System.Linq;
using Card_Games;
using Card_Games.Poker;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;

namespace Tests
{
    // Stacks the next deal: hands[j] go to the j-th playing seat of Order, then board, then the rest.
    public static class Deal
    {
        private const string Values = "23456789TJQKA", Suits = "hdsc";

        public static int Code(string c) => c[0] == 'X' ? 51 + c[1] - '0' : Suits.IndexOf(c[1]) * 13 + Values.IndexOf(c[0]);

        public static string Name(string c) => c[0] == 'X' ? "Joker" : (EValue) Values.IndexOf(c[0]) + " of " + (ESuit) Suits.IndexOf(c[1]);

        public static void Stack(Action trigger, string[] board, params string[][] hands)
        {
            var done = new HashSet<object>();
            Machine.All[0].Run(trigger);
            for (var f = 0; f < 60 && done.Count < Machine.All.Count; f++)
            {
                Machine.Frame();
                foreach (var m in Machine.All)
                {
                    var h = m.FindAll<BasicCardGen>().FirstOrDefault();
                    if (h == null || h.Deck.Count != (h.Jokers ? 54 : 52) || done.Contains(h.Deck))
                        continue;
                    var want = hands.Select(x => x.Select(Code).ToList()).ToList();
                    var rest = Enumerable.Range(0, h.Deck.Count).Except(want.SelectMany(x => x)).Except(board.Select(Code)).ToList();
                    var size = Math.Min(h.HandSize, h.Deck.Count / hands.Length);
                    foreach (var w in want)
                        w.AddRange(rest.Take(size - w.Count).ToList().Select(x => { rest.Remove(x); return x; }));
                    var seq = Enumerable.Range(0, size).SelectMany(k => want.Select(w => w[k])).Concat(board.Select(Code)).Concat(rest);
                    done.Add(h.Deck = new Stack<int>(seq.Reverse()));
                }
            }
        }
    }

    public class PokerTests
    {
        private readonly ITestOutputHelper _out;
        private readonly Play _p = new Play();
        private static readonly string[] All = { "a", "b", "c" };
        public PokerTests(ITestOutputHelper o) { _out = o; }

        private PokerHandler H(string player = "a") => _p.Find<PokerHandler>(player, "Poker");

        // The playing seats' names in turn order: the first to act ... the dealer last.
        private string[] Seats() => H().Order.Where(s => H().Players[s].IsPlaying).Select(s => H().Players[s].Name).ToArray();

        // What every machine shows in that player's seat.
        private string Seat(string player, string part)
        {
            var i = H().Players.FindIndex(x => x != null && x.Name == player);
            var shown = All.Select(v => _p.Text(v, $"Seat {i + 1} {part}")).Distinct().ToList();
            Assert.Single(shown);
            return shown[0];
        }

        private void Click(string player, string button) => Deal.Stack(() => _p.Find<Button>(player, button).onClick.Invoke(), Board, Hands);
        private string[] Board; private string[][] Hands;

        [Fact]
        public void Explore()
        {
            _p.Room("Poker", All);
            Deal.Stack(() => _p.Find<Button>("a", "Start").onClick.Invoke(), new[] { "Ah", "Kh", "Qh", "Jh", "Th" },
                new[] { "2c", "3d" }, new[] { "2d", "3c" }, new[] { "7s", "8s" });
            var n = Seats();
            string x = n[0], y = n[1], z = n[2];
            _out.WriteLine(_p.Do("a wait 2", $"{x} click Bid", $"{y} pick Bid Amount 1", $"{y} click Bid", $"{z} click Fold", $"{x} click Bid", "a wait 3"));
            _out.WriteLine(_p.Do($"{x} click Bid", $"{y} click Bid", "a wait 3", $"{x} click Bid", $"{y} click Bid", "a wait 3", $"{x} click Bid", $"{y} click Bid", "a wait 3"));
            _out.WriteLine(Seat(x, "Tokens") + Seat(y, "Tokens") + Seat(z, "Tokens"));
        }
    }
}
