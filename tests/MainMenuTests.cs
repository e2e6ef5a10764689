/*
 * Drives the main menu, room screen, chat, options, music, key bindings, styles and a few
 * utilities through the Play host. Each test scripts one or more named machines ("a", "b", ...)
 * with lines such as "a type Name x" or "b click Join", then reads the scene back through small
 * lookups by machine and object name. Machines share one simulated network, so one player's action
 * shows up in the lists and chat of the others. Saved preferences live per machine and outlast
 * Restart, which reloads the menu scene after disconnecting. Tests that change static bindings
 * reset them before returning.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Main_Menu;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Utilities;
using Xunit;

namespace Tests
{
    // The main menu and its utilities, played through the host, and the rules they rest on.
    public class MainMenuTests
    {
        /// <summary>
        /// Each test gets a fresh host, so machines, rooms and preferences never leak between
        /// tests.
        /// </summary>
        private readonly Play _p = new Play();

        /// <summary>
        /// Reads the caption of a button-like widget; passing true includes inactive children, so
        /// the caption is found even while it is hidden.
        /// </summary>
        private string Label(string who, string name) => _p.Find<Selectable>(who, name).GetComponentInChildren<TMP_Text>(true).text;
        /// <summary>
        /// The null-conditional plus "== true" makes a missing object count as hidden instead of
        /// throwing.
        /// </summary>
        private bool Shown(string who, string name) => _p.Find<Transform>(who, name)?.gameObject.activeInHierarchy == true;
        private bool Usable(string who, string name) => _p.Find<Selectable>(who, name).interactable;
        /// <summary>
        /// Gives null for a key never saved, which lets tests assert that a setting was cleared.
        /// </summary>
        private object Pref(string who, string key) => _p.Machine(who).Prefs.GetValueOrDefault(key);

        /// <summary>
        /// Collects the visible text of every listing of type T on a machine, in scene order; chat
        /// and player lists are built from these.
        /// </summary>
        private string[] Lines<T>(string who) where T : Component =>
            _p.Machine(who).FindAll<T>().Select(c => c.GetComponentInChildren<TMP_Text>().text).ToArray();

        private string Chat(string who) => string.Join("\n", Lines<ChatListing>(who));
        private string Names(string who) => string.Join(",", Lines<PlayerListing>(who));

        private string Field(string who, string name) => _p.Find<TMP_InputField>(who, name).text;

        // The next start of the game on that machine, with its saved settings.
        private void Restart(string who)
        {
            // Disconnects first so the reloaded menu starts offline, as a fresh launch would, then
            // waits briefly so the scene's start-up code has run before anything is read.
            var m = _p.Machine(who);
            m.Run(PhotonNetwork.Disconnect);
            m.LoadScene(0);
            _p.Do(who + " wait 0.1");
        }

        [Fact]
        public void ConnectTakesAFilteredSavedNameAndOpensTheLobby()
        {
            // "!<" filters down to an empty name, so Connect stays disabled and the click is
            // refused with this message.
            Assert.Contains("a: cannot click Connect: not interactable", _p.Do("a type Name !<", "a click Connect"));
            // From "Zed_9 x-y!<" the letters, digits, underscore, space and hyphen survive and "!"
            // and "<" are dropped, giving "Zed_9 x-y"; b connects too so the online count reaches
            // two.
            _p.Do("a type Name Zed_9 x-y!<", "a click Connect", "b type Name b", "b click Connect", "a wait 1");
            Assert.Equal("Zed_9 x-y", Field("a", "Name"));
            Assert.Equal("Zed_9 x-y", Pref("a", "Nickname"));
            Assert.True(Shown("a", "Create") && !Shown("a", "Connect"));
            Assert.Equal("Currently in game\n[ 2 ]", _p.Text("a", "Players Online"));
            // The filtered name was saved under "Nickname", so it is back in the field after a
            // restart.
            Restart("a");
            Assert.Equal("Zed_9 x-y", Field("a", "Name"));
        }

        [Fact]
        public void RoomListShowsPublicRoomsWithTheirCountsAndJoinsOnClick()
        {
            _p.Connect("a", "b", "c");
            _p.Do("a type Room Name pub", "a click Create");
            // A new public room lists as one of the default eight seats.
            Assert.Equal("1/8", _p.Text("b", "Room Players"));
            _p.Do("c click pub");
            Assert.Contains("Entered the room pub.", Chat("c"));
            Assert.Equal("2/8", _p.Text("b", "Room Players"));
            // c leaves pub and opens a private room, so pub drops back to 1/8 and sec never
            // appears in b's list.
            _p.Do("c click Leave", "c type Room Name sec", "c click Private", "c click Create");
            Assert.Equal("1/8", _p.Text("b", "Room Players"));
            Assert.Null(_p.Find<RoomListing>("b", "sec"));
            // Leaving a room clears the player list and the chat, so c sees only itself and no
            // mention of pub.
            Assert.Equal(("c", false), (Names("c"), Chat("c").Contains("pub")));
            _p.Do("a click Leave");
            // When the last player leaves, the room vanishes from the list.
            Assert.Null(_p.Find<RoomListing>("b", "pub"));
        }

        [Fact]
        public void CreateAndJoinByNameGiveTheButtonBackOnFailure()
        {
            _p.Connect("a", "b", "c");
            // a holds a private two-seat room named t, so b's Create with the same name must fail.
            _p.Do("a type Room Name t", "a pick Max Players 2", "a click Private", "a click Create",
                "b type Room Name t", "b click Create");
            // After the failed create, the Create button is both enabled and visible again, so b
            // can retry.
            Assert.True(Usable("b", "Create") && Shown("b", "Create"));
            Assert.Null(_p.Find<RoomListing>("b", "t"));
            // The room settings are saved as they were used, with the private flag stored as 1.
            Assert.Equal(new object[] { "t", 2, 1 }, new[] { "Room Name", "Max Players", "Private" }.Select(k => Pref("a", k)));
            // An empty private room name and then a wrong one both fail, and each time Join is
            // handed back usable.
            _p.Do("b click Join");
            Assert.True(Usable("b", "Join"));
            _p.Do("b type Private Room Name x", "b click Join");
            Assert.True(Usable("b", "Join"));
            // b fills the second seat; c then finds t full and gets its Join button back.
            _p.Do("b type Private Room Name t", "b click Join", "c type Private Room Name t", "c click Join");
            Assert.Contains("Entered the room t.", Chat("b"));
            Assert.True(Usable("c", "Join") && Shown("c", "Join"));
            Assert.Equal("a,b", Names("a"));
        }

        [Fact]
        public void RoomScreenListsPlayersStartsKicksLeavesAndHandsOver()
        {
            _p.Connect("a", "b", "c", "d");
            _p.Do("a type Room Name t", "a click Create");
            // Alone, the owner cannot start and is told to wait.
            Assert.Equal("Waiting for other players...", Label("a", "Start"));
            _p.Do("b click t", "c click t");
            Assert.Equal(("Start Game", true), (Label("a", "Start"), Usable("a", "Start")));
            // Non-owners never get the start button; they are told the owner decides.
            Assert.Equal("Waiting for owner to start...", Label("b", "Start"));
            Assert.Equal("a,b,c", Names("c"));
            // Only the owner may kick by clicking a player's name, so b's click is refused, and
            // the refusal text appears in the script output.
            Assert.Contains("b: cannot click a: not interactable", _p.Do("b click a", "a click Room Options"));
            // Two left can start; the leaver's own room for two waits; so does d, alone in it after a handover.
            _p.Do("b click Leave", "b type Room Name u", "b pick Max Players 2", "b click Create");
            Assert.Equal(("Start Game", "Waiting for other players..."), (Label("a", "Start"), Label("b", "Start")));
            Assert.NotNull(_p.Find<TMP_Text>("d", "1/2"));
            // d saves Secret as its game and restarts, so it reaches u as a fresh joiner; when b
            // leaves u, ownership passes to d, who then sees Room Options but must wait alone.
            _p.Do("d type Room Name s", "d click Create", "d pick Game Secret");
            Restart("d");
            _p.Do("d click Connect", "d click u", "b click Leave");
            Assert.Equal(("Waiting for other players...", true), (Label("d", "Start"), Shown("d", "Room Options")));
            _p.Do("b click t");
            // A max players slider that stops at 2 makes three players too many.
            var max = _p.Find<Slider>("a", "Max Players");
            _p.Machine("a").Run(() => max.maxValue = 2);
            _p.Do("a pick Game Secret");
            // With three players against a cap of two, the start button both says so and is
            // disabled.
            Assert.Equal(("Too many players...", false), (Label("a", "Start"), Usable("a", "Start")));
            // a kicks b: b's room view empties and the remaining two are enough to start.
            _p.Do("a click b");
            Assert.Equal("a,c", Names("a"));
            Assert.Equal("Start Game", Label("a", "Start"));
            Assert.Equal("", Names("b"));
            // When owner a leaves, c inherits the room along with the private flag and the game a
            // picked last, which the dropdown and toggle show.
            _p.Do("a click Private", "a pick Game President", "a click Leave", "c click Room Options");
            Assert.True(Shown("a", "Create"));
            Assert.Equal("c", Names("c"));
            Assert.Equal("Waiting for other players...", Label("c", "Start"));
            Assert.Equal((1, true), (_p.Find<TMP_Dropdown>("c", "Game").value, _p.Find<Toggle>("c", "Private").isOn));
        }

        [Fact]
        public void RoomSettingsReachTheOtherPlayers()
        {
            // Puts a and b in a room named table, the name the chat lines below refer to.
            _p.Room("Poker", "a", "b");
            _p.Connect("c");
            Assert.Equal("2/8", _p.Text("c", "Room Players"));
            // Max Players, Private and Can Join reach OnRoomPropertiesUpdate under byte keys, which no callback may choke on.
            Assert.DoesNotContain("Exception", _p.Logged("a click Room Options", "a pick Max Players 4"));
            // Lowering the cap to four is seen from the lobby by c, who is not in the room.
            Assert.Equal("2/4", _p.Text("c", "Room Players"));
            Assert.DoesNotContain("Exception",
                _p.Logged("a click Private", "a click Can Join", "c type Private Room Name table", "c click Join", "a pick Game Secret"));
            Assert.Null(_p.Find<RoomListing>("c", "table"));
            Assert.True(Usable("c", "Join") && Shown("c", "Join"));
            Assert.Equal("Current game : Secret", _p.Text("b", "Current Game"));
            // A game change reaches other members both as the header text and as a chat notice.
            Assert.EndsWith("Changed game to Secret.</color></b>", Chat("b"));
        }

        [Fact]
        public void ChatSendsNamedEscapedLinesAndKeepsTwentyFive()
        {
            _p.Room("Poker", "a", "b");
            // The message is sent as typed, "<i>" included; the script output shows b's machine
            // receiving it under a's name.
            Assert.Contains("b: Chat: a: <i>hi", _p.Do("a type Message <i>hi", "a key Return", "b type Message yo", "b key Return"));
            var lines = Lines<ChatListing>("a");
            // In a's own view a's name is red and rich-text tags in the body are neutralised by
            // wrapping "<" in noparse, while b's name is not coloured.
            Assert.Equal(new[]
            {
                "<b><color=yellow>Entered the room table.</color></b>", "<b><color=orange>Changed game to Poker.</color></b>",
                "<b><color=yellow>b joined the room.</color></b>",
                "<b><size=40><color=red>a</color></size></b>: <noparse><</noparse>i>hi", "<b><size=40>b</size></b>: yo"
            }, lines);
            Assert.EndsWith("yo", Chat("b"));
            // Return on an empty message sends nothing, so the only new line is b's leave notice:
            // 5 + 1 = 6.
            _p.Do("b key Return", "b click Leave");
            Assert.Equal(6, Lines<ChatListing>("a").Length);
            Assert.EndsWith("b left the room.</color></b>", Chat("a"));
            // Twelve pairs of game changes add 24 notices, 30 lines in all; the oldest five drop
            // out, leaving 25 with the leave notice first.
            for (var i = 0; i < 12; i++)
                _p.Do("a pick Game President", "a pick Game Poker");
            lines = Lines<ChatListing>("a");
            Assert.Equal(25, lines.Length);
            Assert.Equal("<b><color=yellow>b left the room.</color></b>", lines[0]);
        }

        [Fact]
        public void StartLoadsTheChosenGameOnEveryMachine()
        {
            _p.Room("President", "a", "b");
            // Both leave; a recreates a room under the name still in its field, and b joins it by
            // clicking that name in the list.
            _p.Do("b click Leave", "a click Leave", "a click Create", "b click table");
            // b is not the owner, so only a's Start goes through; the refusal text is in the
            // script output.
            Assert.Contains("not interactable", _p.Do("b click Start", "a click Start"));
            // The chosen game, President, loads as scene 2 on both machines.
            Assert.Equal((2, 2), (_p.Machine("a").Scene, _p.Machine("b").Scene));
        }

        [Fact]
        public void OptionsSetThemeNicknameMusicMenuResetAndFps()
        {
            _p.Connect("a", "b");
            // Typing an empty nickname after "<i>z" leaves the saved nickname unchanged.
            _p.Do("a click Settings", "a pick Card Theme Modern", "a type Nickname <i>z", "a type Nickname", "a pick FPS 60 FPS");
            Assert.Equal("Modern", _p.Find<Image>("a", "Theme Icon").sprite.name);
            // The theme is saved as its dropdown index and the FPS choice is both saved and
            // applied as the frame-rate target.
            Assert.Equal(new object[] { 1, "<i>z", 60, 60 },
                new[] { Pref("a", "Card Theme"), Pref("a", "Nickname"), Pref("a", "fps"), _p.Machine("a").TargetFrameRate });
            _p.Do("a pick FPS Unlimited");
            // Unlimited is stored and applied as -1.
            Assert.Equal((-1, -1), (Pref("a", "fps"), _p.Machine("a").TargetFrameRate));
            _p.Do("a click Music");
            // With no custom songs the music menu shows its empty-state notice.
            Assert.True(Shown("a", "No Music"));
            _p.Do("a click Return");
            Assert.True(!Shown("a", "Music Menu") && Shown("a", "Options"));
            // Confirming a reset removes every saved preference and closes the reset menu.
            _p.Do("a click Reset", "a click Confirm");
            Assert.Empty(_p.Machine("a").Prefs);
            Assert.False(Shown("a", "Reset Menu"));
            // The nickname in use survives the reset for this session, so b still sees "<i>z" when
            // a joins; entering a room also closes Options.
            Assert.Contains("b: Player: <i>z", _p.Do("a click Return", "a type Room Name t", "a click Create", "b click t"));
            Assert.False(Shown("a", "Options"));
            _p.Do("a type Message x", "a key Return");
            // The nickname is escaped the same way as message text.
            Assert.EndsWith("<color=red><noparse><</noparse>i>z</color></size></b>: x", Chat("b"));
        }

        [Fact]
        public void MusicPlaysTheCustomSongsAndSavesItsState()
        {
            // Two one-second songs, so waiting a second moves playback on to the next.
            Song("A");
            Song("B");
            var source = _p.Machine("a").FindAll<AudioSource>().Single();
            string Playing() => source.isPlaying ? source.clip.name : "-";
            // The first Pause click starts playback and saves Pause Music as 1.
            _p.Do("a click Settings", "a click Music", "a click Pause");
            Assert.Equal(("A", "Pause / Disable", 1), (Playing(), Label("a", "Pause"), Pref("a", "Pause Music")));
            // After A's second runs out, the player moves on to B and the song dropdown follows.
            _p.Do("a wait 1");
            Assert.Equal(("B", 1), (Playing(), _p.Find<TMP_Dropdown>("a", "Songs").value));
            // Loop Current keeps B for two more seconds and saves mode 1.
            _p.Do("a click Loop Current", "a wait 2");
            Assert.Equal(("B", 1), (Playing(), Pref("a", "Music Mode")));
            // Pausing stops playback and saves 0; the next click resumes the same song.
            _p.Do("a click Pause", "a wait 1");
            Assert.Equal(("-", "Resume / Enable", 0), (Playing(), Label("a", "Pause"), Pref("a", "Pause Music")));
            _p.Do("a click Pause");
            Assert.Equal("B", Playing());
            _p.Do("a pick Songs A");
            Assert.Equal(("A", "A"), (Playing(), Pref("a", "Current Song")));
            // With A.wav gone, the saved current song cannot load on restart, so the setting is
            // cleared and playback continues with B.
            File.Delete(Path.Combine(_p.DataPath, "Resources", "Custom Songs", "A.wav"));
            Restart("a");
            source = _p.Machine("a").FindAll<AudioSource>().Single();
            Assert.Equal(("B", null, "Pause / Disable", true),
                (Playing(), Pref("a", "Current Song"), Label("a", "Pause"), Usable("a", "Play All")));
        }

        // A second of silence: an 8-bit mono WAV at 8000 Hz.
        private void Song(string name)
        {
            // Writes into the folder the music player reads custom songs from.
            using var w = new BinaryWriter(File.Create(Path.Combine(_p.DataPath, "Resources", "Custom Songs", name + ".wav")));
            w.Write("RIFF"u8);
            // RIFF size is everything after this field: 4 bytes "WAVE", 8 for the fmt header, 16
            // for its body and 8 for the data header, so 36, plus 8000 sample bytes.
            w.Write(36 + 8000);
            w.Write("WAVEfmt "u8);
            w.Write(16);
            // Pairs of 16-bit fmt fields are packed into one little-endian int each; the two 8000s
            // are sample rate and byte rate, equal at one byte per sample.
            w.Write(0x10001);
            w.Write(8000);
            w.Write(8000);
            w.Write(0x80001);
            w.Write("data"u8);
            w.Write(8000);
            // 128 is the midpoint of unsigned 8-bit PCM, so every sample is silence.
            w.Write(Enumerable.Repeat((byte) 128, 8000).ToArray());
        }

        [Fact]
        public void VolumeSlidersSetTheMixerInDecibelsTheLabelAndTheSavedValue()
        {
            _p.Do("a click Settings", "a click Music", "a pick Master Volume 0", "a pick SFX Volume 30", "a pick Music Volume 100");
            // The mixer is private, so it is read by reflection from the only VolumeMixer on the
            // machine.
            var mixer = (AudioMixer) typeof(VolumeMixer).GetField("_mixer", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(_p.Machine("a").FindAll<VolumeMixer>().Single());
            // Each row is slider name, expected label, saved value, and expected mixer level in
            // decibels, compared to three decimals.
            foreach (var (name, label, value, db) in new[]
                     {
                         ("Master Volume", "Master Volume: 0", 0, -77f), ("SFX Volume", "Sound Effects: 30", 30, -4.957f),
                         ("Music Volume", "Music Volume: 100", 100, 5.499f)
                     })
            {
                mixer.GetFloat(name, out var level);
                Assert.Equal(db, level, 3);
                Assert.Equal((label, value), (_p.Text("a", name), Pref("a", name)));
            }
        }

        [Fact]
        public void KeyBindingsTakeTheNextKeyResetAndMoveThePlayer()
        {
            try
            {
                _p.Start("Secret", "a");
                // Clicking Forward opens a prompt that waits for a key press.
                _p.Do("a key Escape", "a click Game Options", "a click Controls", "a click Forward");
                Assert.True(Shown("a", "Key Prompt"));
                // UpArrow is taken and closes the prompt, so the following K is not bound; the
                // binding is saved as the key's integer code.
                _p.Do("a key UpArrow", "a key K");
                Assert.Equal(("UpArrow", (int) KeyCode.UpArrow), (_p.Text("a", "Forward Key"), Pref("a", "Forward")));
                Assert.False(Shown("a", "Key Prompt"));
                var body = _p.Find<Transform>("a", "Player");
                var start = body.position;
                // After closing the menu, holding W for a second no longer moves the player, while
                // UpArrow does.
                _p.Do("a key Escape", "a key W 1");
                Assert.Equal(start, body.position);
                _p.Do("a key UpArrow 1");
                Assert.NotEqual(start, body.position);
                _p.Do("a key Escape", "a click Game Options", "a click Controls", "a click Reset Controls");
                Assert.Equal(("W", (int) KeyCode.W), (_p.Text("a", "Forward Key"), Pref("a", "Forward")));
            }
            finally
            {
                // Bindings are static and outlive the machine, so Forward is restored even if an
                // assert fails.
                GameInputManager.ResetKey("Forward");
            }
        }

        [Fact]
        public void AxesAddTheirKeysAndOppositeKeysCancel()
        {
            var m = _p.Machine("a");
            // A and D cancel to 0, W alone gives Vertical 1, Space gives Up 1.
            m.Held.UnionWith(new[] { KeyCode.A, KeyCode.D, KeyCode.W, KeyCode.Space });
            Assert.Equal((0, 1, 1), m.Run(() =>
                (GameInputManager.GetAxis("Horizontal"), GameInputManager.GetAxis("Vertical"), GameInputManager.GetAxis("Up"))));
        }

        [Fact]
        public void StylesPutTheSkinOnTheirWidgets()
        {
            _p.Connect("a");
            _p.Do("a click Settings");
            var widgets = new Selectable[]
            {
                _p.Find<Button>("a", "Connect"), _p.Find<TMP_Dropdown>("a", "FPS"), _p.Find<TMP_InputField>("a", "Room Name"),
                _p.Find<Slider>("a", "Max Players"), _p.Find<Toggle>("a", "Private")
            };
            // Every widget kind switches sprites on interaction, with the Skin sprite at rest and
            // the Pressed sprite when pressed.
            Assert.All(widgets, w => Assert.Equal("SpriteSwap Skin Pressed",
                $"{w.transition} {((Image) w.targetGraphic).sprite.name} {w.spriteState.pressedSprite.name}"));
            string Sprites(Component c) => string.Join(",", c.GetComponentsInChildren<Image>(true).Select(i => i.sprite?.name));
            // Inactive children are included, so the dropdown's hidden template images are counted
            // too.
            Assert.Equal("Skin,Other 4,Other 0", Sprites(widgets[1]));
            var item = widgets[1].GetComponentInChildren<Toggle>(true);
            Assert.Equal(("Other 1", "Other 3"), (item.spriteState.highlightedSprite.name, item.spriteState.disabledSprite.name));
            Assert.Equal("Other 0,Other 1,Skin", Sprites(widgets[3]));
            Assert.Equal("Skin,Other 0", Sprites(widgets[4]));
            Assert.Equal(Color.black, widgets[0].GetComponentInChildren<TMP_Text>(true).color);
            var texts = widgets[2].GetComponentsInChildren<TMP_Text>();
            // The input field's first text is half-transparent black and the second is opaque
            // black.
            Assert.Equal((new Color(0, 0, 0, 0.5f), Color.black), (texts[0].color, texts[1].color));
        }

        [Fact]
        public void GifShowsFrameAfterFrameAtItsFps()
        {
            // The connecting background as Connect shows it; the server answers too soon to watch it there.
            var gif = _p.Machine("a").FindAll<Gif>(true).Single();
            // The Gif object starts inactive, so it is switched on by hand.
            _p.Machine("a").Run(() => gif.gameObject.SetActive(true));
            var shown = "";
            for (var i = 0; i < 20; i++)
            {
                Machine.Frame();
                // The last character of each sprite name is its frame number.
                var frame = gif.GetComponent<Image>().sprite.name[^1];
                // Only changes of frame are recorded, so "shown" is the sequence of distinct
                // frames.
                if (!shown.EndsWith(frame))
                    shown += frame;
            }

            // The argument order checks that "shown" is a substring of the cycle, so frames run
            // 0,1,2,3 in order; 8 or 9 changes over 20 frames mean each frame is held for about
            // two to three frames.
            Assert.Contains(shown, "01230123012301230");
            Assert.InRange(shown.Length, 8, 9);
        }

        [Fact]
        public void RoomSettingsAndGameComeBackOnTheNextStart()
        {
            _p.Connect("a");
            // The failed private join still saves x; the created room saves t, three seats,
            // private and the President game.
            _p.Do("a type Private Room Name x", "a click Join", "a type Room Name t", "a pick Max Players 3", "a click Private",
                "a click Create", "a pick Game President");
            Restart("a");
            _p.Do("a click Connect");
            Assert.Equal(("t", 3f, "3", true, "x"), (Field("a", "Room Name"), _p.Find<Slider>("a", "Max Players").value,
                _p.Text("a", "Max Players"), _p.Find<Toggle>("a", "Private").isOn, Field("a", "Private Room Name")));
            // Creating again restores the saved game, announced in chat.
            _p.Do("a click Create");
            Assert.EndsWith("Changed game to President.</color></b>", Chat("a"));
        }

        [Fact]
        public void FpsCapComesBackOnTheNextStart()
        {
            _p.Do("a click Settings");
            // A fresh machine caps at 120, the third dropdown entry.
            Assert.Equal((120, 2), (_p.Machine("a").TargetFrameRate, _p.Find<TMP_Dropdown>("a", "FPS").value));
            _p.Do("a pick FPS Unlimited");
            Restart("a");
            _p.Do("a click Settings");
            Assert.Equal((-1, 3), (_p.Machine("a").TargetFrameRate, _p.Find<TMP_Dropdown>("a", "FPS").value));
        }

        [Fact]
        public void FormatNumGroupsDigitsByThree()
        {
            // Groups of three are separated by a space and inner groups keep their leading zeros,
            // so 1005 gives "1 005".
            Assert.Equal(new[] { "0", "999", "1 005", "10 000", "1 234 567" },
                new ulong[] { 0, 999, 1005, 10000, 1234567 }.Select(FormatNum.Format));
        }
    }
}
