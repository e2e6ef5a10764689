/*
 * Validates a console command against the command list of the named game and, if it passes, sends
 * its arguments to every client through an ExecuteCommand RPC on the given PhotonView. Parse
 * splits the text into words, GetArgs picks the game's checker, and each checker returns either a
 * reply message or one of the codes "error", "syntax", "name" or "args". CheckCommand turns those
 * codes into error text and otherwise returns the checker's reply.
 */
using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;

namespace Utilities
{
    public static class ParseCommand
    {
        public static string CheckCommand(PhotonView photonView, string command, string game)
        {
            // Check the game we're in, the inputted command, and compare it against the game's command list.
            // If no issues, execute command, if so, return a specific error message.
            // Format of command is: command_name arg1 ... argN

            var args = GetArgs(command, out var result, game);

            // Codes are matched before anything is sent, so a rejected command never reaches the
            // RPC; a real reply such as "Kicked player p1" falls through.
            switch (result)
            {
                case "error":
                    return "Unexpected error.";
                case "syntax":
                    return "Invalid command syntax.";
                case "name":
                    return "Unknown command name.";
                case "args":
                    return "Invalid arguments.";
            }

            // The array is wrapped in an object[] so Photon passes it as one parameter rather than
            // spreading it into several.
            photonView.RPC("ExecuteCommand", RpcTarget.All, new object[] {args});
            return result;
        }

        private static string[] GetArgs(string command, out string result, string game)
        {
            var args = Parse(command);
            // An empty array comes from blank input or a malformed quote, and both are reported as
            // a syntax error.
            if (args.Length == 0)
            {
                result = "syntax";
                return new string[] { };
            }

            // Game names are case-sensitive here, unlike command names, which are lowercased.
            switch (game)
            {
                case "Poker":
                    result = PokerCommands(args);
                    break;
                case "President":
                    result = PresidentCommands(args);
                    break;
                default:
                    Debug.LogWarning("No game has been given to console command.");
                    result = "error";
                    return new string[] { };
            }

            return args;
        }

        private static string[] Parse(string command)
        {
            // Input in the format of:
            // command_name arg1 arg2 ... argN

            // Except, however, when we're allowing raw text.
            // command arg1 "raw text" ... argN

            // We parse each of these into an array.

            var args = new List<string>();
            var len = command.Length;
            // pos scans characters, lastIndex marks the start of the current word, and raw is true
            // between a pair of quotes, where spaces do not split.
            var pos = 0;
            var lastIndex = 0;
            var raw = false;

            while (pos < len)
                if (command[pos] == ' ' && !raw)
                {
                    // The check skips empty words, so repeated or leading spaces add nothing; e.g.
                    // "  add  p 5" yields add, p, 5.
                    if (lastIndex != pos) args.Add(command.Substring(lastIndex, pos - lastIndex));

                    while (pos < len && command[pos] == ' ') pos++;

                    lastIndex = pos;
                }
                else if (command[pos] == '"')
                {
                    if (raw)
                    {
                        // A closing quote adds the quoted text as one word, even when it is empty;
                        // e.g. set "a b" 3 gives set, a b, 3.
                        args.Add(command.Substring(lastIndex, pos - lastIndex));
                    }
                    else if (command[lastIndex] != '"')
                    {
                        // Excess quote was given inside a non-raw arg.
                        // We assume that this is a malformed command and stop parsing.
                        return new string[] { };
                    }

                    // lastIndex moves past the quote so the quote itself never appears in a word,
                    // and text right after a closing quote, as in "ab"cd, becomes its own word cd.
                    lastIndex = pos + 1;
                    raw = !raw;
                    pos++;
                }
                else
                {
                    pos++;
                }

            if (raw)
                // Malformed command and we stop parsing.
                return new string[] { };

            // Check base case.
            if (lastIndex != len) args.Add(command.Substring(lastIndex, pos - lastIndex));

            return args.ToArray();
        }

        private static string PokerCommands(string[] args)
        {
            // Command names match case-insensitively; arguments keep their case.
            switch (args[0].ToLower())
            {
                case "help":
                    return "- help: lists the commands." +
                           "\n- fold: folds the current player." +
                           "\n- new: starts a new game." +
                           "\n- set <player> <amount>: set a player's tokens." +
                           "\n- add <player> <amount>: add tokens to a player." +
                           "\n- remove <player> <amount>: remove tokens from a player." +
                           "\n- kick <player>: kicks a player from the game.";
                case "fold":
                    if (args.Length != 1) return "args";

                    return "Folded the current player.";
                case "new":
                    if (args.Length != 1) return "args";

                    return "Started a new game.";
                case "set":
                    // Amounts must parse as int; e.g. set p 12 replies Set tokens of p to 12,
                    // while set p 1.5 or set p gives "args".
                    if (args.Length != 3 || !int.TryParse(args[2], out var setInt)) return "args";

                    return "Set tokens of " + args[1] + " to " + setInt;
                case "add":
                    if (args.Length != 3 || !int.TryParse(args[2], out var addInt)) return "args";

                    return "Added " + addInt + " tokens to " + args[1];
                case "remove":
                    if (args.Length != 3 || !int.TryParse(args[2], out var removeInt)) return "args";

                    return "Removed " + removeInt + " tokens from " + args[1];
                case "kick":
                    if (args.Length != 2) return "args";

                    return "Kicked player " + args[1];
            }

            // Any name not in the switch, including those valid only in the other game, returns
            // the "name" code.
            return "name";
        }

        private static string PresidentCommands(string[] args)
        {
            // Same shape as PokerCommands: a lowercased name, exact argument counts, and either
            // reply text or a code.
            switch (args[0].ToLower())
            {
                case "help":
                    return "- help: lists the commands." +
                           "\n- skip: skips the current player." +
                           "\n- new: starts a new game." +
                           "\n- double: toggles double pack." +
                           "\n- more: toggles additional ranks." +
                           "\n- kick <player>: kicks a player from the game.";
                case "skip":
                    if (args.Length != 1) return "args";

                    return "Skipped the current player.";
                case "new":
                    if (args.Length != 1) return "args";

                    return "Started a new game.";
                case "double":
                    if (args.Length != 1) return "args";

                    return "Changed the number of packs used.";
                case "more":
                    if (args.Length != 1) return "args";

                    return "Changed the number of ranks.";
                case "kick":
                    if (args.Length != 2) return "args";

                    return "Kicked player " + args[1];
            }

            return "name";
        }
    }
}
