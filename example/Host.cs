// Stand-in for the Unity player's part: one machine per player, frames, and the players' typed clicks and keys.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Card_Games;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    // Plays the Unity player's part: a machine for each player, typed lines as his clicks, keys and waits,
    // and what changed on each player's screen as text.
    public class Host
    {
        /// <summary>
        /// Number of frames run after every typed line, so a click or key has time to take effect
        /// before the screens are compared.
        /// </summary>
        private const int Frames = 10;
        private readonly TextWriter _output;
        private readonly string _dataPath;
        /// <summary>
        /// One machine per player name, made on first use by Player and kept for the life of the
        /// Host.
        /// </summary>
        private readonly Dictionary<string, Machine> _players = new Dictionary<string, Machine>();
        /// <summary>
        /// The last text printed for each player, keyed by component or by the fixed keys "cards",
        /// "hand" and "quit"; Show compares against it so that only changes are printed.
        /// </summary>
        private readonly Dictionary<Machine, Dictionary<object, string>> _shown = new Dictionary<Machine, Dictionary<object, string>>();
        /// <summary>
        /// Machines whose body touched the ground in the last frame, so that OnCollisionExit is
        /// sent only once when the body leaves.
        /// </summary>
        private readonly HashSet<Machine> _grounded = new HashSet<Machine>();
        /// <summary>
        /// The last object clicked on each machine, used to step through several usable objects
        /// that share a name.
        /// </summary>
        private readonly Dictionary<Machine, Selectable> _clicked = new Dictionary<Machine, Selectable>();

        public Host(TextWriter output, string dataPath)
        {
            _output = output;
            _dataPath = dataPath;
            // Clearing comes before registering: Register fills Machine.Scenes, and every later
            // Player call loads scene 0 from it.
            Machine.Clear();
            Scenes.Register();
        }

        public Machine Player(string name)
        {
            // A known name returns its machine without loading a scene or running frames.
            if (_players.TryGetValue(name, out var machine))
                return machine;
            machine = _players[name] = new Machine(name) { DataPath = _dataPath };
            // Seeded with the empty card and hand lines, so the first Show prints them only once a
            // card appears.
            _shown[machine] = new Dictionary<object, string> { ["cards"] = "cards: ", ["hand"] = "hand: " };
            // A new player starts on the main menu and gets one frame before his first action.
            machine.LoadScene(0);
            Run(1);
            return machine;
        }

        // One line `<player> <action> [arguments]`, then a few frames, then what changed on the screens.
        public void Do(string line)
        {
            // Runs of spaces collapse, so "alice  click  Connect" splits into three words.
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length < 2)
            {
                _output.WriteLine($"cannot do \"{line}\": expected <player> click|type|pick|key|wait ...");
                return;
            }

            // An unknown player name creates that player first. Any failure reason is printed, but
            // the frames still run and the changes are still shown.
            var why = Act(Player(words[0]), words[1], words.Skip(2).ToArray());
            if (why != null)
                _output.WriteLine($"{words[0]}: cannot {string.Join(" ", words.Skip(1))}: {why}");
            Run(Frames);
            Show();
        }

        // A component of that player's machine named so, or showing that text; shown ones first.
        public T Find<T>(string player, string name) where T : Component
        {
            // Unlike Do, an unknown player gives null instead of creating one. Names compare
            // without case, against the object's name without "(Clone)" or against any child text.
            return _players.TryGetValue(player, out var machine) ? Matches<T>(machine, name).FirstOrDefault() : null;
        }

        private string Act(Machine machine, string action, string[] args)
        {
            // A closed game refuses every action, waits included.
            if (machine.Quit)
                return "the game is closed";
            switch (action)
            {
                case "click":
                    // A click needs all the remaining words to name the object; a toggle flips
                    // instead of taking a value.
                    return Use<Selectable>(machine, args, true, s => s is Button || s is Toggle, (s, _) =>
                    {
                        if (s is Toggle toggle)
                            toggle.isOn = !toggle.isOn;
                        else
                            ((Button) s).onClick.Invoke();
                        return null;
                    });
                case "type":
                    return Use<TMP_InputField>(machine, args, false, _ => true, (field, text) =>
                    {
                        // The field is cleared and then grown one character at a time, so each
                        // intermediate text is assigned in turn, as with real typing.
                        field.text = "";
                        foreach (var c in text)
                            field.text += c;
                        return null;
                    });
                case "pick":
                    // pick takes the words after the name as the value: an option text, a number,
                    // or on/off, as Pick handles them.
                    return Use<Selectable>(machine, args, false, s => s is TMP_Dropdown || s is Slider || s is Toggle, Pick);
                // Key names parse without case. The optional second word is how long the key stays
                // held, one step by default.
                case "key" when args.Length > 0 && Enum.TryParse<KeyCode>(args[0], true, out var key):
                    var seconds = args.Length > 1 ? Seconds(args[1]) : Machine.Step;
                    if (seconds < 0)
                        return "bad number of seconds";
                    // The key is added to both the pressed and the held keys for the given steps,
                    // then released; Steps always gives at least one.
                    machine.Down.Add(key);
                    machine.Held.Add(key);
                    Run(Steps(seconds));
                    machine.Held.Remove(key);
                    return null;
                case "key":
                    return "expected a KeyCode, e.g. Return, Escape, W, Space";
                // Seconds returns -1 for text that is not a number, so this guard rejects both bad
                // text and negative times.
                case "wait" when args.Length == 1 && Seconds(args[0]) >= 0:
                    Run(Steps(Seconds(args[0])));
                    return null;
                case "wait":
                    return "expected a number of seconds";
            }

            return "unknown action (click, type, pick, key, wait)";
        }

        private static string Pick(Selectable target, string value)
        {
            switch (target)
            {
                case TMP_Dropdown dropdown:
                    // Option texts compare without case: "pick Game president" selects index 1 of
                    // Poker, President, Secret.
                    var index = dropdown.options.FindIndex(o => Same(o.text, value));
                    if (index < 0)
                        return "no option " + value + " (" + string.Join(", ", dropdown.options.Select(o => o.text)) + ")";
                    dropdown.value = index;
                    return null;
                case Slider slider when float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var number):
                    slider.value = number;
                    return null;
                // Only the exact lowercase words on and off are accepted.
                case Toggle toggle when value == "on" || value == "off":
                    toggle.isOn = value == "on";
                    return null;
            }

            // A dropdown always returns from its own case, so anything reaching here is a slider
            // given a non-number or a toggle given another word.
            return target is Slider ? "expected a number" : "expected on or off";
        }

        // The object is named by the longest run of leading words that names one (all of them when whole);
        // the words after it are the value.
        private string Use<T>(Machine machine, string[] args, bool whole, Func<T, bool> kind,
            Func<T, string, string> act) where T : Selectable
        {
            // With whole set, only n equal to args.Length is tried. For "pick Max Players 5", the
            // loop tries "Max Players 5", finds nothing, then finds "Max Players" and uses "5" as
            // the value. With no arguments the loop never runs, and the result is "nothing of that
            // name".
            for (var n = args.Length; n > 0 && (n == args.Length || !whole); n--)
            {
                var found = Matches<T>(machine, string.Join(" ", args.Take(n))).Where(kind).ToList();
                if (found.Count == 0)
                    continue;
                // A found object is usable only when it is active in the hierarchy, enabled and
                // interactable. When none is usable, the reason depends on whether any of them is
                // at least shown.
                var usable = found.Where(s => s.gameObject.activeInHierarchy && s.enabled && s.interactable).ToList();
                if (usable.Count == 0)
                    return found.Any(s => s.gameObject.activeInHierarchy) ? "not interactable" : "not shown";
                // Successive clicks on a name that several objects share go to each of them in turn.
                var target = whole
                    ? usable[(usable.IndexOf(_clicked.GetValueOrDefault(machine) as T) + 1) % usable.Count]
                    : usable[0];
                // IndexOf gives -1 when the last click went elsewhere, so the first usable object
                // is taken. With two usable objects, successive clicks go to index 0, 1, 0.
                if (whole)
                    _clicked[machine] = target;
                try
                {
                    // Exceptions thrown by the action, or by the listeners it invokes, become the
                    // reason text instead of ending the run.
                    return machine.Run(() => act(target, string.Join(" ", args.Skip(n))));
                }
                catch (Exception e)
                {
                    return e.GetType().Name + ": " + e.Message;
                }
            }

            return "nothing of that name";
        }

        private static IEnumerable<T> Matches<T>(Machine machine, string name) where T : Component
        {
            // OrderBy is stable, so active objects come first and hierarchy order holds within
            // each group; Find and pick therefore prefer what is on screen.
            return machine.FindAll<T>(true).Where(c => Same(Clean(c.name), name) ||
                                                       c.GetComponentsInChildren<TMP_Text>().Any(t => Same(Shown(t), name)))
                .OrderBy(c => c.gameObject.activeInHierarchy ? 0 : 1);
        }

        private void Run(int frames)
        {
            for (var i = 0; i < frames; i++)
            {
                // In every frame, each open machine's body is checked against the ground before
                // one shared Machine.Frame call advances them all.
                foreach (var machine in _players.Values.Where(m => !m.Quit))
                    Collide(machine);
                Machine.Frame();
            }
        }

        // The ground of the Secret scene: the body touches it at or below height 1 unless it moves up, and
        // stops on it when it came down onto it in the last step.
        private void Collide(Machine machine)
        {
            var body = machine.FindAll<Rigidbody>().FirstOrDefault();
            // Only the first Rigidbody is considered. A body that moves up, or stands above height
            // 1, counts as off the ground.
            if (body != null && body.position.y <= 1 && body.velocity.y <= 0)
            {
                // The position one step earlier is estimated from the velocity. A body now at 0.9
                // that was at 1.2 is snapped to 1 and its fall stopped. A body that was already
                // below 0.999 stays where it is but still counts as touching.
                if (body.position.y - body.velocity.y * Machine.Step > 0.999f)
                {
                    body.position = new Vector3(body.position.x, 1, body.position.z);
                    body.velocity.y = 0;
                }
                _grounded.Add(machine);
                // OnCollisionStay is sent with an upward normal in every frame the body touches.
                machine.Run(() => body.gameObject.SendMessage("OnCollisionStay", new Collision(Vector3.up)));
            }
            else if (_grounded.Remove(machine) && body != null)
                machine.Run(() => body.gameObject.SendMessage("OnCollisionExit"));
        }

        private void Show()
        {
            foreach (var (player, machine) in _players)
            {
                var now = new Dictionary<object, string>();
                // Each component adds one "name: value" line, and only when it shows something; a
                // disabled text or an empty dropdown adds nothing.
                foreach (var c in machine.FindAll<Component>())
                {
                    var shown = c switch
                    {
                        TMP_Text t when t.enabled => Shown(t),
                        TMP_InputField f => f.text,
                        TMP_Dropdown d when d.options.Count > 0 => d.options[d.value].text,
                        Toggle t => t.isOn ? "on" : "off",
                        _ => ""
                    };
                    if (shown != "")
                        now[c] = Clean(c.name) + ": " + shown;
                }

                // Card sprites that are not faces, such as the back, are left out.
                now["cards"] = "cards: " + string.Join(", ", machine.FindAll<Card>()
                    .Select(c => c.GetComponent<SpriteRenderer>().sprite?.name).Where(Face));
                // Hand buttons are listed from left to right, and those raised above the row are
                // put in brackets.
                now["hand"] = "hand: " + string.Join(", ", machine.FindAll<Button>()
                    .Where(b => Face(b.GetComponent<Image>()?.sprite?.name)).OrderBy(b => b.transform.localPosition.x)
                    .Select(b => b.transform.localPosition.y > 0 ? "[" + b.name + "]" : b.name));
                if (machine.Quit)
                    now["quit"] = "the game closed";
                // Only new or changed lines are printed; a line that disappears prints nothing.
                foreach (var (key, value) in now)
                    if (!_shown[machine].TryGetValue(key, out var old) || old != value)
                        _output.WriteLine(player + ": " + value);
                _shown[machine] = now;
            }
        }

        private static bool Face(string sprite)
        {
            // Matches the face sprite names made for the card scenes: "<value> of <suit>" and
            // "Joker".
            return sprite != null && (sprite.Contains(" of ") || sprite == "Joker");
        }

        private static string Shown(TMP_Text text)
        {
            // Bold, italic, underline, strike, size and color tags are removed, and a noparse
            // block keeps only its inner text, so "<b>Pot</b> <color=red>10</color>" becomes "Pot
            // 10". Line breaks become spaces, so text spanning several lines matches and prints on
            // one line.
            var shown = text.richText ? Regex.Replace(text.text, "<noparse>(.*?)</noparse>|</?(?:b|i|u|s|size|color)(?:=[^>]*)?>", "$1") : text.text;
            return shown.Replace('\n', ' ');
        }

        private static string Clean(string name)
        {
            // Removes the suffix Unity gives instantiated copies, so a listing made from a
            // template matches by the template's name.
            return name.Replace("(Clone)", "");
        }

        private static bool Same(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        private static float Seconds(string text)
        {
            // The invariant culture makes "0.5" mean half a second on any machine; -1 marks text
            // that is not a number.
            return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var s) ? s : -1;
        }

        private static int Steps(float seconds)
        {
            // Rounds to the nearest whole step and never returns less than one, so "wait 0" still
            // runs one step.
            return Math.Max(1, (int) Math.Round(seconds / Machine.Step));
        }
    }
}
