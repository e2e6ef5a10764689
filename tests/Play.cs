using System;
using System.IO;
using Example;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // The host of example/ with its output kept, and the steps that many tests share.
    public sealed class Play
    {
        private readonly StringWriter _output = new StringWriter();
        public readonly Host Host;
        public readonly string DataPath = Path.Combine(Path.GetTempPath(), "hub-" + Guid.NewGuid());

        public Play()
        {
            Directory.CreateDirectory(Path.Combine(DataPath, "Resources", "Custom Songs"));
            Host = new Host(_output, DataPath);
        }

        // Runs the lines and returns what they printed.
        public string Do(params string[] lines)
        {
            var start = _output.GetStringBuilder().Length;
            foreach (var line in lines)
                Host.Do(line);
            return _output.ToString().Substring(start);
        }

        // Runs the lines and returns what the game logged meanwhile (Debug writes to standard error).
        public string Logged(params string[] lines)
        {
            var log = new StringWriter();
            var stderr = Console.Error;
            Console.SetError(log);
            try
            {
                Do(lines);
            }
            finally
            {
                Console.SetError(stderr);
            }

            return log.ToString();
        }

        public void Connect(params string[] players)
        {
            foreach (var player in players)
                Do(player + " type Name " + player, player + " click Connect");
        }

        // The first player creates room "table", the others join it from the list, the master picks the game.
        public void Room(string game, params string[] players)
        {
            Connect(players);
            Do(players[0] + " type Room Name table", players[0] + " click Create");
            foreach (var player in players[1..])
                Do(player + " click table");
            Do(players[0] + " pick Game " + game);
        }

        public void Start(string game, params string[] players)
        {
            Room(game, players);
            Do(players[0] + " click Start");
        }

        public T Find<T>(string player, string name) where T : Component
        {
            return Host.Find<T>(player, name);
        }

        public string Text(string player, string name)
        {
            return Find<TMP_Text>(player, name)?.text;
        }

        public Machine Machine(string player)
        {
            return Host.Player(player);
        }
    }
}
