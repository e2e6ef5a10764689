/*
 * Drives the chat console of the Poker and President games through Play and checks the reply each
 * command line gets. Table's Code, Name and Of turn short card labels into deck numbers, face
 * names and label lists. Stack fixes the deal on every machine, and Cmd enters one line and
 * returns its reply. Each CommandTests fact starts a game for players a and b. It then checks the
 * replies to bad quoting, wrong argument counts or types, and unknown commands, plus one accepted
 * command and its effect on screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Card_Games;
using Card_Games.Poker;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // Card-game steps shared by PokerTests and PresidentTests.
    public static class Table
    {
        private const string Values = "23456789TJQKA", Suits = "hdsc";

        // "Qc", "Th", "X1": a deck card (suit * 13 + value, jokers 52 and 53) and the name of its face.
        public static int Code(string c) => c[0] == 'X' ? 51 + c[1] - '0' : Suits.IndexOf(c[1]) * 13 + Values.IndexOf(c[0]);

        public static string Name(string c) => c[0] == 'X' ? "Joker" : (EValue) Values.IndexOf(c[0]) + " of " + (ESuit) Suits.IndexOf(c[1]);

        /// <summary>
        /// Of("AK") gives "Ah Ad As Kh Kd Ks"; clubs appear only when suits names them.
        /// </summary>
        public static string Of(string values, string suits = "hds") =>
            string.Join(" ", values.SelectMany(v => suits.Select(s => $"{v}{s}")));

        /// <summary>
        /// Blank entries are dropped, so an empty hand or board gives an empty list.
        /// </summary>
        private static List<int> Codes(string cards) => cards.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(Code).ToList();

        // The master a clicks the button; every machine's new deck is then stacked before its first card is
        // dealt: hands[j] to the j-th playing seat of Order, the board after the hands, the rest of the deck last.
        public static void Stack(Play p, string button, string board, params string[] hands)
        {
            // Holds each stack already placed, so a replaced deck is recognised and not stacked
            // again. Its count tells how many machines are done.
            var done = new HashSet<object>();
            var b = p.Find<Button>("a", button);
            Assert.True(b.gameObject.activeInHierarchy && b.interactable);
            p.Machine("a").Run(b.onClick.Invoke);
            // Runs at most 60 frames, until at least one deck is stacked and the count reaches the
            // number of machines with Scene above 0.
            for (var f = 0; f < 60 && (done.Count == 0 || done.Count < Machine.All.Count(m => m.Scene > 0)); f++)
            {
                Machine.Frame();
                foreach (var h in Machine.All.Select(m => m.FindAll<BasicCardGen>().FirstOrDefault()))
                {
                    if (h == null || h.Deck.Count != (h.Jokers ? 54 : 52) || done.Contains(h.Deck))
                        continue;
                    var n = h.Order.Count(s => h.Players[s].IsPlaying);
                    // Seats without a named hand get empty ones. Passing more hands than playing
                    // seats makes Enumerable.Repeat throw on its negative count.
                    var want = hands.Concat(Enumerable.Repeat("", n - hands.Length)).Select(Codes).ToList();
                    var rest = Enumerable.Range(0, h.Deck.Count).Except(want.SelectMany(x => x).Concat(Codes(board))).ToList();
                    // Example: HandSize 13 with 54 cards and 5 playing seats gives Math.Min(13,
                    // 10) = 10 cards each.
                    var size = Math.Min(h.HandSize, h.Deck.Count / n);
                    foreach (var w in want)
                    {
                        // Each hand is topped up to size with the lowest codes that no hand or the
                        // board names.
                        var more = rest.Take(size - w.Count).ToList();
                        w.AddRange(more);
                        rest = rest.Except(more).ToList();
                    }

                    // Deals round-robin: hands [A1 A2] and [B1 B2] give A1 B1 A2 B2, then the
                    // board, then the rest.
                    var deck = Enumerable.Range(0, size).SelectMany(k => want.Select(w => w[k])).Concat(Codes(board)).Concat(rest);
                    // Stack pops the last-pushed item first, so the sequence is reversed to put
                    // its first card on top.
                    done.Add(h.Deck = new Stack<int>(deck.Reverse()));
                }
            }
        }

        // Runs the console line on the player's machine (typed, or set as it is when raw) and returns the line
        // printed under its echo.
        public static string Cmd(this Play p, string player, string line, bool raw = false)
        {
            var field = p.Find<TMP_InputField>(player, "Command");
            if (raw)
                p.Machine(player).Run(() => field.text = line);
            var shown = p.Do(raw ? $"{player} wait 0" : $"{player} type Command {line}", $"{player} key Return");
            // The second Chat line is taken; the slice drops the player name and the 8 characters
            // of ": Chat: ".
            return shown.Split('\n').Where(l => l.StartsWith(player + ": Chat: ")).ElementAt(1)[(player.Length + 8)..];
        }
    }

    public class CommandTests
    {
        private readonly Play _p = new Play();

        private void Check(params string[] lines)
        {
            for (var i = 0; i < lines.Length; i += 2)
                Assert.Equal(lines[i + 1], _p.Cmd("a", lines[i]));
        }

        [Fact]
        public void ParsingKeepsQuotedSpacesAndRejectsStrayQuotes()
        {
            _p.Start("Poker", "a", "b");
            Assert.Equal("Kicked player Big Bob", _p.Cmd("a", "  KICK   \"Big Bob\"  ", true));
            Assert.Equal("Invalid command syntax.", _p.Cmd("a", "   ", true));
            Check("kick \"\"", "Kicked player ", "\"kick\" x", "Kicked player x", "kick Big Bob", "Invalid arguments.",
                "kick b\"o\"b", "Invalid command syntax.", "kick \"x", "Invalid command syntax.", "dance", "Unknown command name.");
        }

        [Fact]
        public void PokerArgumentChecks()
        {
            _p.Start("Poker", "a", "b");
            Check("fold now", "Invalid arguments.", "new game", "Invalid arguments.", "set b", "Invalid arguments.",
                "set b 1.5", "Invalid arguments.", "add b 3000000000", "Invalid arguments.", "remove b x", "Invalid arguments.",
                "kick", "Invalid arguments.", "kick b c", "Invalid arguments.", "skip", "Unknown command name.",
                "set b 1005", "Set tokens of b to 1005");
            // Seat labels count from 1, and 1005 tokens show grouped as "1 005".
            var seat = _p.Find<PokerHandler>("a", "Poker").Players.FindIndex(x => x.Name == "b") + 1;
            Assert.Equal("Tokens : 1 005", _p.Text("a", $"Seat {seat} Tokens"));
        }

        [Fact]
        public void PresidentArgumentChecks()
        {
            _p.Start("President", "a", "b");
            Check("skip now", "Invalid arguments.", "new game", "Invalid arguments.", "double 2", "Invalid arguments.",
                "more ranks", "Invalid arguments.", "kick", "Invalid arguments.", "kick a b", "Invalid arguments.",
                "set b 5", "Unknown command name.", "fold", "Unknown command name.");
        }
    }
}
