/*
 * Plays the Secret scene on one machine, "alice", and checks level generation, walking, jumping,
 * free camera, slopes and the in-game options. Secret() starts the game and caches the player's
 * transform, which every later position check reads. Moved runs one scripted action and compares
 * the body's displacement against an expected vector within a hundredth of a unit. Private
 * generator state and shader parameters are read by reflection after each Generate.
 */
using System.Linq;
using System.Reflection;
using _3D_Games;
using _3D_Games.Worms;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class SecretTests
    {
        private readonly Play _play = new Play();
        private Transform _body;

        /// <summary>
        /// Must run before Moved or any use of _body, since it sets that field; calling it again
        /// starts a fresh round on the same machine.
        /// </summary>
        private Machine Secret()
        {
            _play.Start("Secret", "alice");
            _body = _play.Find<Movements>("alice", "Player").transform;
            return _play.Machine("alice");
        }

        private static void Near(Vector3 want, Vector3 got)
        {
            // A tolerance of 0.01 absorbs floating-point drift from physics steps.
            Assert.True((want - got).magnitude < 0.01f, $"{want} != {got}");
        }

        private void Moved(string line, Vector3 by)
        {
            var from = _body.position;
            _play.Do("alice " + line);
            Near(by, _body.position - from);
        }

        [Fact]
        public void GenerateMakesChunksAndDetailsKeepOffsets()
        {
            var m = Secret();
            var level = _play.Find<LevelGeneration>("alice", "Level");
            var field = typeof(LevelGeneration).GetField("_offsets", BindingFlags.NonPublic | BindingFlags.Instance);
            // Offsets hold one entry per detail level; the first is always zero and the rest are
            // random.
            Vector3[] Offsets() => (Vector3[]) field.GetValue(level);
            _play.Do("alice pick Details 3");
            var first = Offsets();
            Assert.Equal(3, first.Length);
            Assert.Equal(Vector3.zero, first[0]);
            Assert.NotEqual(Vector3.zero, first[2]);
            _play.Do("alice pick Details 2");
            // Lowering Details keeps the first offsets and drops only the extra ones.
            Assert.Equal(first[..2], Offsets());
            _play.Do("alice click Randomize");
            var random = Offsets();
            Assert.Equal(2, random.Length);
            // Randomize replaces every offset, so none match the earlier set.
            Assert.DoesNotContain(random, first.Contains);
            _body.position = new Vector3(5, 5, 5);
            // Raising Details to 4 keeps the two randomized offsets and adds two; Generate also
            // puts the player back at (0,1,0).
            _play.Do("alice pick Details 4", "alice pick Emptiness 1", "alice type Size X 3", "alice type Size Z 1",
                "alice click Generate");
            Assert.Equal(random, Offsets()[..2]);
            Assert.Equal(4, Offsets().Length);
            Near(new Vector3(0, 1, 0), _body.position);
            var chunks = m.FindAll<Chunk>().Select(c => c.transform.position).ToList();
            // Size X 3, default Y 2 and Z 1 give 3 × 2 × 1 = 6 chunks.
            Assert.Equal(6, chunks.Count);
            Near(new Vector3(48, 15.5f, 0), chunks.Last());
            var plane = _play.Find<Transform>("alice", "Plane");
            Near(new Vector3(9.5f, 1, 4.5f), plane.localScale);
            // Chunks sit 24 units apart: the last is at x 48 = 2 × 24, and the plane is centred on
            // the 72 × 24 footprint at (36, 0, 12).
            Near(new Vector3(36, 0, 12), plane.position);
            var density = level.GetType().GetField("_density", BindingFlags.NonPublic | BindingFlags.Instance);
            var p = ((ComputeShader) density.GetValue(level)).Parameters;
            Assert.Equal(new[] { 3, 2, 1 }, p["nbChunks"]);
            Assert.Equal(-0.25f, p["floor"]);
            // nbOctave follows the Details count of 4.
            Assert.Equal(4, p["nbOctave"]);
            _play.Do("alice type Size X 1", "alice type Size Y 1", "alice click Generate");
            Assert.Single(m.FindAll<Chunk>());
            Assert.Contains("cannot click Generate: FormatException",
                _play.Do("alice type Size X a", "alice click Generate"));
        }

        [Fact]
        public void WalkJumpFreecamMenuAndFall()
        {
            Secret();
            Moved("key W", new Vector3(0, 0, 1));
            _play.Find<Transform>("alice", "Camera").localEulerAngles = new Vector3(0, 90, 0);
            // Walking is relative to the camera: with the camera turned 90° about Y, W moves along
            // +X.
            Moved("key W", new Vector3(1, 0, 0));
            // F toggles free camera; while it is on, W leaves the body where it is.
            Moved("key F", Vector3.zero);
            Moved("key W", Vector3.zero);
            Moved("key F", Vector3.zero);
            // With the camera still turned, D moves along -Z.
            Moved("key D", new Vector3(0, 0, -1));
            // Escape opens the menu, which blocks walking until Escape closes it.
            Moved("key Escape", Vector3.zero);
            Moved("key W", Vector3.zero);
            Moved("key Escape", Vector3.zero);
            // A jump lifts the body by 2.25 and moves it by -0.5 along Z over the same step; the
            // next Space step brings it back to height 1.
            Moved("key Space", new Vector3(0, 2.25f, -0.5f));
            _play.Do("alice key Space");
            Assert.Equal(1, _body.position.y);
            // Falling below the level respawns the body high above it, past y 60.
            _body.position = new Vector3(0, -30, 0);
            _play.Do("alice wait 0");
            Assert.True(_body.position.y > 60);
        }

        [Fact]
        public void WallsDoNotGroundAndSlopesTiltTheWalk()
        {
            var m = Secret();
            // Fakes a contact with the given surface normal, as physics would report it.
            void Touch(Vector3 n) => m.Run(() => _body.gameObject.SendMessage("OnCollisionStay", new Collision(n)));
            _body.position = new Vector3(0, 20, 0);
            _play.Do("alice wait 0");
            // A contact with a horizontal normal is a wall, so the airborne body still cannot walk
            // forward.
            Touch(new Vector3(1, 0, 0));
            _play.Do("alice key W");
            Assert.Equal(0, _body.position.z);
            Touch(new Vector3(0, 0.8f, 0.6f));
            // A slope normal of (0, 0.8, 0.6) tilts the walk downhill.
            Moved("key W", new Vector3(0, -0.65f, 0.8f));
            // The model faces forward projected onto the slope: (0,0,1) − 0.6 × (0,0.8,0.6) =
            // (0,−0.48,0.64), which normalises to (0,−0.6,0.8).
            Near(new Vector3(0, -0.6f, 0.8f), _play.Find<Transform>("alice", "Model").rotation * Vector3.forward);
        }

        [Fact]
        public void OptionsPanelsDarkModeFpsLeaveAndQuit()
        {
            var m = Secret();
            bool Shown(string name) => _play.Find<Transform>("alice", name).gameObject.activeInHierarchy;
            var dark = new Color(0.137f, 0.153f, 0.165f, 0.835f);
            // The game starts capped at 120 FPS.
            Assert.Equal(120, m.TargetFrameRate);
            _play.Do("alice key Escape", "alice click Rules");
            Assert.True(Shown("Rules Panel"));
            Assert.False(Shown("Buttons"));
            _play.Do("alice click Back", "alice click Game Options", "alice click Controls");
            Assert.True(Shown("Controls Panel"));
            _play.Do("alice click Return", "alice click Music");
            Assert.True(Shown("Music Panel"));
            _play.Do("alice click Return");
            Assert.True(Shown("Game Panel"));
            _play.Do("alice click Return");
            Assert.True(Shown("Buttons"));
            // Returning from Game Options hides both its panel and the Return button and shows the
            // main buttons again.
            Assert.False(Shown("Return") || Shown("Game Panel"));
            _play.Do("alice click Game Options", "alice click Dark Mode", "alice pick FPS 60 FPS");
            Assert.Equal(dark, _play.Find<RawImage>("alice", "Background").color);
            Assert.Equal(Color.white, _play.Find<TMP_Text>("alice", "FPS Text").color);
            // Dark mode is saved as 1 and tints the background.
            Assert.Equal(1, m.Prefs["DarkMode"]);
            Assert.Equal(60, m.TargetFrameRate);
            _play.Do("alice pick FPS Unlimited");
            Assert.Equal(-1, m.TargetFrameRate);
            // The first Escape returns from Game Options and the second closes the menu.
            _play.Do("alice key Escape", "alice key Escape");
            Assert.False(Shown("Game Panel"));
            // No cancels quitting, so the menu stays open for Leave Room.
            _play.Do("alice click Exit", "alice click Quit Game", "alice click No", "alice click Leave Room");
            Assert.Equal("Are you sure you want to leave the room?", _play.Text("alice", "Confirm Text"));
            _play.Do("alice click Yes");
            Assert.Equal(0, m.Scene);
            // Starting Secret again on the same machine shows that dark mode and the Unlimited FPS
            // choice were saved.
            Secret();
            Assert.Equal(3, m.Scene);
            Assert.True(_play.Find<Toggle>("alice", "Dark Mode").isOn);
            Assert.Equal(dark, _play.Find<RawImage>("alice", "Background").color);
            Assert.Equal(3, _play.Find<TMP_Dropdown>("alice", "FPS").value);
            Assert.Equal(-1, m.Prefs["fps"]);
            Assert.Contains("alice: the game closed",
                _play.Do("alice key Escape", "alice click Exit", "alice click Quit Game", "alice click Yes"));
        }
    }
}
