// Stand-in for the editor's scene files: the four scenes of the build, made in code.
using System.Linq;
using System.Reflection;
using _3D_Games;
using _3D_Games.Worms;
using Card_Games;
using Card_Games.Poker;
using Card_Games.President;
using Main_Menu;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;
using Utilities;
using Utilities.GUI;
using Object = UnityEngine.Object;

namespace Example
{
    // The four scenes of the build, made in code as the editor's scene files would make them.
    public static class Scenes
    {
        /// <summary>
        /// Theme names serve three uses: the Card Theme options, the theme icon sprites, and one
        /// block of 54 card faces per theme.
        /// </summary>
        private static readonly string[] Themes = { "Classic", "Modern" };
        /// <summary>
        /// The same frame rate options feed both the main menu's FPS dropdown and the in-game one.
        /// </summary>
        private static readonly string[] Fps = { "30 FPS", "60 FPS", "120 FPS", "Unlimited" };
        /// <summary>
        /// Each name becomes a button in the controls panel, with a ControlOptionButton for that
        /// control.
        /// </summary>
        private static readonly string[] Controls =
            { "Action", "Jump", "Forward", "Backward", "Left", "Right", "Down", "Menu", "FreeCam" };
        /// <summary>
        /// The style given to every widget made afterwards. Style reads it, so each scene builder
        /// sets it before making its first widget.
        /// </summary>
        private static StyleData _skin;

        public static void Register()
        {
            // Build index 0 is the main menu, which Host loads for every new player. The Game
            // dropdown lists the other three scenes in the same order as they are registered here.
            Machine.Scenes[0] = MainMenu;
            Machine.Scenes[1] = Poker;
            Machine.Scenes[2] = President;
            Machine.Scenes[3] = Secret;
        }

        private static void MainMenu()
        {
            _skin = Skin();
            // The root carries CanvasHandler and RoomList, and every menu panel hangs under it.
            var root = Go("Main Menu");
            var handler = root.AddComponent<CanvasHandler>();
            var rooms = root.AddComponent<RoomList>();
            // Templates stay inactive, so the listings built from them are never shown or usable
            // as they stand.
            var templates = Go("Templates", root, false);

            var nameCanvas = Go("Name Canvas", root);
            var connect = nameCanvas.AddComponent<ConnectToPhoton>();
            var name = Field("Name", nameCanvas, null);
            var connectButton = Btn("Connect", nameCanvas, connect.OnClick_Connect);
            Custom(name, connectButton);
            var gif = Go("Connecting", nameCanvas, false);
            gif.AddComponent<Image>();
            var frames = gif.AddComponent<Gif>();
            // Four frames named "Loading 0" to "Loading 3", played at eight per second.
            frames.Frames = Enumerable.Range(0, 4).Select(i => Spr("Loading " + i)).ToArray();
            frames.Fps = 8;
            // Field names go through Set's reflection, so each must be declared by ConnectToPhoton
            // or one of its base classes.
            Set(connect, ("_connect", connectButton), ("_name", name), ("_background", gif));

            var creation = Go("Room Creation", root, false);
            var create = creation.AddComponent<CreateRoomMenu>();
            var roomName = Field("Room Name", creation, null);
            var createButton = Btn("Create", creation, create.OnClick_CreateRoom);
            Custom(roomName, createButton);
            // Sld starts a slider at its maximum, so the Max Players text below starts at the
            // matching "8".
            var max = Sld("Max Players", creation, 1, 8, create.UpdateMaxPlayers);
            Set(create, ("_roomName", roomName), ("_isPrivate", Tog("Private", creation, null)),
                ("_createRoomButton", createButton), ("_maxPlayers", max), ("_nbPlayersText", Text("Max Players", max, "8")),
                ("_privateRoomName", Field("Private Room Name", creation, null)),
                ("_privateRoomConnect", Btn("Join", creation, create.OnClick_JoinPrivateRoom)));
            // An inactive button with no label, kept in the templates; RoomListing gets its click
            // and its two texts.
            var listing = Btn("Room", templates, null, false);
            var roomListing = listing.gameObject.AddComponent<RoomListing>();
            listing.onClick.AddListener(roomListing.OnClick_Button);
            Set(roomListing, ("_name", Text("Room", listing)), ("_players", Text("Room Players", listing)));
            // New room listings go under "Rooms", inside the room creation panel.
            Set(rooms, ("_content", Go("Rooms", creation).transform), ("_roomListing", roomListing));

            var room = Go("Current Room", root, false);
            var menu = room.AddComponent<RoomMenu>();
            var players = Go("Player List", room).AddComponent<PlayerList>();
            var start = Btn("Start", room, menu.OnClick_StartGame);
            // Room Settings starts hidden; the Room Options button is wired to
            // RoomMenu.OnClick_ToggleOptions.
            var options = Go("Room Settings", room, false);
            var roomMax = Sld("Max Players", options, 1, 8, menu.UpdateMaxPlayers);
            var game = Text("Current Game", room);
            Set(menu, ("_playerList", players), ("_leaveButton", Btn("Leave", room, menu.OnClick_LeaveRoom)),
                ("_startButton", start), ("_optionsButton", Btn("Room Options", room, menu.OnClick_ToggleOptions)),
                ("_options", options), ("_isPrivate", Tog("Private", options, menu.OnToggle_UpdatePrivate)),
                ("_canJoin", Tog("Can Join", options, menu.OnToggle_UpdateCanJoin, true)), ("_maxPlayers", roomMax),
                ("_nbPlayersText", Text("Max Players", roomMax, "8")), ("_gameObject", game.gameObject), ("_gameText", game),
                ("_gameChoice", Drop("Game", room, new[] { "Poker", "President", "Secret" },
                    menu.OnDropdownValueChanged_SetGame)));
            // The player template's Button starts disabled, and Host reports a disabled button as
            // not interactable.
            var player = Btn("Player", templates, null, false);
            player.enabled = false;
            var playerListing = player.gameObject.AddComponent<PlayerListing>();
            player.onClick.AddListener(playerListing.OnClick_KickPlayer);
            Set(playerListing, ("_text", Text("Player", player)));
            // The start button is shared: RoomMenu handles its click, while PlayerList receives
            // the button itself along with its label and image.
            Set(players, ("_content", players.transform), ("_playerListing", playerListing), ("_text", Label(start)),
                ("_startButton", start), ("_startImage", start.GetComponent<Image>()), ("_nbPlayers", roomMax));
            // With no view given, this becomes the public chat with a PhotonView of its own.
            var chat = Chat("Chat Box", room, templates, null);

            var optionsCanvas = Go("Options", root, false);
            var optionsHandler = optionsCanvas.AddComponent<OptionsHandler>();
            var theme = Drop("Card Theme", optionsCanvas, Themes, null);
            // This listener is attached separately because SetTheme takes the dropdown itself,
            // while Drop accepts only a parameterless action.
            theme.onValueChanged.AddListener(_ => optionsHandler.SetTheme(theme));
            var nickname = Field("Nickname", optionsCanvas, optionsHandler.SetName);
            var musicMenu = Go("Music Menu", optionsCanvas, false);
            var reset = Go("Reset Menu", optionsCanvas, false);
            Btn("Confirm", reset, optionsHandler.OnClick_ResetPref);
            Btn("Cancel", reset, optionsHandler.OnClick_ToggleReset);
            // The song widgets and the volume sliders both go into the hidden Music Menu, and the
            // volume labels are discarded here; the icons hold one sprite per theme, in Themes
            // order.
            Set(optionsHandler, ("_icon", Go("Theme Icon", optionsCanvas).AddComponent<Image>()),
                ("_icons", Themes.Select(Spr).ToArray()), ("_nickName", nickname), ("_musicMenu", musicMenu),
                ("_noMusic", Text("No Music", musicMenu, "No music found").gameObject),
                ("_musicList", Music(root, musicMenu, musicMenu, out _)), ("_resetMenu", reset),
                ("_fps", Drop("FPS", optionsCanvas, Fps, optionsHandler.OnValueChanged_UpdateFps)));
            Btn("Music", optionsCanvas, optionsHandler.ShowMusicMenu);
            Btn("Reset", optionsCanvas, optionsHandler.OnClick_ToggleReset);
            Btn("Return", optionsCanvas, optionsHandler.OnClick_Return);

            // Canvas components are added to the panels only here, after their contents are built;
            // Background starts inactive.
            Set(handler, ("_nameCanvas", nameCanvas.AddComponent<Canvas>()), ("_background", Go("Background", root, false)),
                ("_roomCreationCanvas", creation.AddComponent<Canvas>()), ("_currentRoomCanvas", room.AddComponent<Canvas>()),
                ("_optionsCanvas", optionsCanvas.AddComponent<Canvas>()), ("_roomList", rooms), ("_playerList", players),
                ("_chatList", chat), ("_numberOfPlayers", Text("Players Online", root)));
            // Settings is the only button placed directly on the root.
            Btn("Settings", root, handler.OnClick_ToggleOptions);
        }

        private static void Poker()
        {
            // Table sets the skin first, so every widget below uses the table's style.
            var (root, templates, card) = Table("Poker", "Poker: two cards each and five shared; best hand of five wins the pot.");
            var poker = root.AddComponent<PokerHandler>();
            // Eight inactive seats, "Seat 1" to "Seat 8"; each seat's widgets carry the seat's
            // name, such as "Seat 3 Tokens".
            var seats = Enumerable.Range(1, 8).Select(i =>
            {
                var (seat, go) = Seat<PokerInfo>(root, i);
                // One hidden text serves both as the current bid and, through its object, as the
                // bid display.
                var bid = Text(go.name + " Bid", go, "", false);
                return Set(seat, ("_tokens", Text(go.name + " Tokens", go)), ("_currentBid", bid),
                    ("_dealerToken", Text(go.name + " Dealer", go, "Dealer", false).gameObject),
                    ("_bidText", bid.gameObject), ("_winner", Text(go.name + " Winner", go, "Winner", false).gameObject));
            }).ToArray();
            var end = Go("End Game", root, false);
            // The Input object stays active while its turn buttons start hidden.
            var input = Go("Input", root).AddComponent<InputCanvas>();
            var turn = Go("Turn Buttons", input, false);
            // Bid and Fold share one handler and are told apart by the flag: true for Bid, false
            // for Fold.
            Btn("Bid", turn, () => poker.OnClick_EndTurn(true));
            Btn("Fold", turn, () => poker.OnClick_EndTurn(false));
            // The bid slider starts with a range and value of 0. Its changes go straight to
            // InputCanvas, not through Sld's parameterless action.
            var amount = Sld("Bid Amount", turn, 0, 0, null);
            amount.onValueChanged.AddListener(input.OnValueChanged_UpdateBid);
            // The console chat uses the table's PhotonView, so it is not the public chat and its
            // input field is named "Command".
            Set(input, ("_turnButtons", turn), ("_bidSlider", amount), ("_bidText", Text("Bid Text", turn)),
                ("_newGameButton", NextButton("Next Hand", input, poker)),
                ("MasterConsole", Chat("Console", input, templates, root.GetComponent<PhotonView>()).gameObject));
            // The Restart button starts hidden, inside the End Game panel, which is also inactive.
            Set(poker, ("PlayerInfos", seats), ("_cardTemplate", card), ("_inputCanvas", input), ("_endGameCanvas", end),
                ("_gameWinnerText", Text("Game Winner", end)), ("PotText", Text("Pot", root)),
                ("_nextGameButton", Btn("Restart", end, poker.OnClick_RestartGame, true, false)));
        }

        private static void President()
        {
            var (root, templates, card) = Table("President",
                "President: play higher sets of one value; first out of cards becomes President.");
            var president = root.AddComponent<PresidentHandler>();
            // The same eight inactive seats as in poker, each with a rank, a card count and an
            // inactive winner panel holding the result text.
            var seats = Enumerable.Range(1, 8).Select(i =>
            {
                var (seat, go) = Seat<PresidentInfo>(root, i);
                var winner = Go(go.name + " Winner", go, false);
                return Set(seat, ("_rank", Text(go.name + " Rank", go)), ("_winner", winner),
                    ("_winnerText", Text(go.name + " Result", winner)), ("_nbCards", Text(go.name + " Cards", go)));
            }).ToArray();
            // Four deck objects, "Deck 1" to "Deck 4", under the root.
            var decks = Enumerable.Range(1, 4).Select(i => Go("Deck " + i, root)).ToArray();
            var canvas = Go("Cards Canvas", root).AddComponent<InteractiveCardCanvas>();
            // The hand card template is a Button with an Image; Host lists such buttons with face
            // sprites as the player's hand.
            var hand = Go("Hand Card", templates);
            hand.AddComponent<Image>();
            // Play calls OnClick_EndTurn with false and Pass with true, while Give has a handler
            // of its own.
            Set(canvas, ("_hand", Go("Hand", canvas).transform), ("_cardTemplate", hand.AddComponent<Button>()),
                ("_playButton", Btn("Play", canvas, () => president.OnClick_EndTurn(false))),
                ("_passButton", Btn("Pass", canvas, () => president.OnClick_EndTurn(true))),
                ("_giveButton", Btn("Give", canvas, president.OnClick_GiveCards)),
                ("_newGameButton", NextButton("New Game", canvas, president)),
                ("MasterConsole", Chat("Console", canvas, templates, root.GetComponent<PhotonView>()).gameObject));
            Set(president, ("PlayerInfos", seats), ("_cardTemplate", card), ("_cardCanvas", canvas), ("_deckCards", decks));
        }

        private static void Secret()
        {
            // Secret builds no table, so it sets the skin itself.
            _skin = Skin();
            var level = Go("Level");
            var generation = level.AddComponent<LevelGeneration>();
            var templates = Go("Templates", level, false);
            // The chunk template, with a mesh and a collider, sits in the inactive templates.
            var chunk = Go("Chunk", templates);
            chunk.AddComponent<MeshFilter>();
            chunk.AddComponent<MeshCollider>();
            var player = Go("Player");
            // The player starts at height 1, the ground height used by Host's collision check.
            player.transform.position = new Vector3(0, 1, 0);
            var model = Go("Model", player);
            var forward = Go("Forward", model).transform;
            forward.localPosition = Vector3.forward;
            var movements = player.AddComponent<Movements>();
            movements.JumpHeight = 10;
            movements.JumpDist = 3;
            movements.Gravity = 1;
            // This builder adds only this one Rigidbody, so it is the body Host's ground check
            // finds first.
            Set(movements, ("_camera", Go("Camera").transform), ("_model", model),
                ("_center", Go("Center", model).transform), ("_forward", forward),
                ("_body", player.AddComponent<Rigidbody>()));
            // The size fields start empty. Emptiness is a continuous 0 to 2 slider, and Details is
            // a whole-number 1 to 8 slider whose changes call OnValueChanged_UpdateOctaves.
            Set(generation, ("_chunkTemplate", chunk.AddComponent<Chunk>()), ("_sizeX", Field("Size X", level, null)),
                ("_sizeY", Field("Size Y", level, null)), ("_sizeZ", Field("Size Z", level, null)),
                ("_emptiness", Sld("Emptiness", level, 0, 2, null, false)),
                ("_details", Sld("Details", level, 1, 8, generation.OnValueChanged_UpdateOctaves)),
                ("_plane", Go("Plane")), ("_player", player), ("_density", Shader("Density")), ("_marching", Shader("Marching")));
            Btn("Generate", level, generation.OnClick_Generate);
            Btn("Randomize", level, generation.OnClick_Randomize);
            GameOptions("Secret: explore the cave. WASD moves, Space jumps, F frees the camera.");
        }

        // The handler's object with its view, the card template with blank faces, and the in-game options.
        private static (GameObject, GameObject, Card) Table(string name, string rules)
        {
            // The skin must be set before GameOptions and the widgets below read it.
            _skin = Skin();
            var root = Go(name);
            // The root's PhotonView is later handed to the console chat.
            root.AddComponent<PhotonView>();
            var templates = Go("Templates", root, false);
            var card = Go("Card", templates);
            card.AddComponent<SpriteRenderer>();
            // Index i below 52 gives value i % 13 and suit i / 13, so i = 14 gives value 1 of suit
            // 1; indexes 52 and 53 are the two jokers. The 54 faces repeat once per theme, 108 in
            // all.
            var faces = Themes.SelectMany(_ => Enumerable.Range(0, 54).Select(i =>
                Spr(i < 52 ? (EValue) (i % 13) + " of " + (ESuit) (i / 13) : "Joker")));
            // GameOptions builds its own top-level Options object, separate from the table root.
            GameOptions(rules);
            return (root, templates, Set(card.AddComponent<Card>(), ("_back", Spr("Back")), ("_faces", faces.ToArray())));
        }

        private static (T, GameObject) Seat<T>(GameObject root, int i) where T : PlayerInfo
        {
            // Seats start inactive, and their widgets are named after the seat, such as "Seat 2
            // Name".
            var go = Go("Seat " + i, root, false);
            var seat = Set(go.AddComponent<T>(), ("_panel", go.AddComponent<Image>()), ("_turnSound", go.AddComponent<AudioSource>()));
            seat.Nickname = Text(go.name + " Name", go, "Name");
            // The turn border and the emote object begin hidden.
            seat.WhiteBorder = Text(go.name + " Turn", go, "Turn", false).gameObject;
            seat.EmoteObject = Go(go.name + " Emote", go, false);
            return (seat, go);
        }

        // The master's button that deals the next hand on every client, then hides itself.
        private static GameObject NextButton(string name, Component parent, BasicCardGen game)
        {
            // Labelled, but inactive at first.
            var button = Btn(name, parent, game.OnClick_NewGame, true, false);
            // Listeners run in the order they were added, so the new game starts before the button
            // hides.
            button.onClick.AddListener(() => button.gameObject.SetActive(false));
            return button.gameObject;
        }

        private static ChatList Chat(string name, Object parent, GameObject templates, PhotonView view)
        {
            var box = Go(name, parent);
            var chat = box.AddComponent<ChatList>();
            // With no view given, the chat is public and gets a new PhotonView on its box, with an
            // input named Message; with a view, the input is named Command.
            chat.IsPublicChat = view == null;
            // The line template lives under the inactive templates, so its "Chat" text never shows
            // as it stands.
            var line = Text("Chat", templates).gameObject.AddComponent<ChatListing>();
            return Set(chat, ("_photonView", view ?? box.AddComponent<PhotonView>()), ("_content", box.transform),
                ("_chatListing", line), ("_message", Field(view == null ? "Message" : "Command", box, null)));
        }

        // The in-game menu of the game scenes, with the music player and the volume sliders.
        private static void GameOptions(string rules)
        {
            // A top-level root, not under the table's object.
            var root = Go("Options");
            var options = root.AddComponent<Options>();
            var background = Go("Background", root, false);
            var canvas = Go("Options Menu", root, false);
            var buttons = Go("Buttons", canvas);
            Btn("Rules", buttons, options.OnClick_ShowRules);
            Btn("Game Options", buttons, options.OnClick_ShowGameOptions);
            Btn("Exit", buttons, options.OnClick_ShowExit);
            Btn("Resume", buttons, options.OnClick_ToggleOptions);
            var rulesPanel = Go("Rules Panel", canvas, false);
            Text("Rules", rulesPanel, rules);
            Btn("Back", rulesPanel, options.OnClick_HideRules);
            var game = Go("Game Panel", canvas, false);
            var dark = Tog("Dark Mode", game, options.OnToggle_DarkMode);
            var fps = Drop("FPS", game, Fps, options.OnValueChanged_UpdateFps);
            Btn("Controls", game, options.OnClick_ShowControls);
            Btn("Music", game, options.OnClick_ShowMusicMenu);
            var controls = Go("Controls Panel", canvas, false);
            // One hidden prompt is shared by every control button.
            var prompt = Text("Key Prompt", controls, "Press a key", false).gameObject;
            var keys = Controls.Select(c =>
            {
                var button = Btn(c, controls, null);
                // The label object is renamed "<control> Key", so Host prints its text under that
                // name instead of "Button".
                Label(button).name = c + " Key";
                var key = button.gameObject.AddComponent<ControlOptionButton>();
                key.Control = c;
                button.onClick.AddListener(key.OnClick_ChangeControl);
                return Set(key, ("_controlBackground", prompt));
            }).ToArray();
            var resetKeys = Btn("Reset Controls", controls, null);
            // Reset Controls calls ResetControl on every key, in Controls order.
            foreach (var key in keys)
                resetKeys.onClick.AddListener(key.ResetControl);
            var music = Go("Music Panel", canvas, false);
            // Song options start hidden, while No Music starts shown.
            var songs = Go("Music Options", music, false);
            var none = Go("No Music", music);
            var exit = Go("Exit Panel", canvas, false);
            // Leave Room and Quit Game share OnClick_CheckExit; the flag is true only for Quit.
            var leave = Btn("Leave Room", exit, () => options.OnClick_CheckExit(false));
            var quit = Btn("Quit Game", exit, () => options.OnClick_CheckExit(true));
            var confirm = Go("Confirm", exit, false);
            Btn("Yes", confirm, options.OnClick_Leave);
            Btn("No", confirm, options.OnClick_GoBack);
            // The Return button starts hidden. The volume labels returned by Music map in order:
            // master, SFX, music.
            Set(options, ("_background", background), ("_optionsCanvas", canvas), ("_buttonsCanvas", buttons),
                ("_rulesCanvas", rulesPanel), ("_gameOptionsCanvas", game), ("_controlsCanvas", controls),
                ("_musicOptionsCanvas", music), ("_musicOptions", songs), ("_noMusic", none), ("_exitCanvas", exit),
                ("_fps", fps), ("_returnButton", Btn("Return", canvas, options.OnClick_Return, true, false).gameObject),
                ("_leaveButton", leave), ("_exitButton", quit), ("_firstBackground", background.AddComponent<RawImage>()),
                ("_secondBackground", canvas.AddComponent<RawImage>()), ("_leaveBackground", confirm),
                ("_leaveText", Text("Confirm Text", confirm)), ("_darkModeToggle", dark), ("_darkModeText", Text("Dark Mode Text", game, "Dark mode")),
                ("_musicList", Music(root, songs, music, out var volumes)), ("_volumeText", volumes[0]),
                ("_sfxText", volumes[1]), ("_musicVolumeText", volumes[2]),
                ("_noSong1", Text("No Songs", none, "No songs found.")),
                ("_noSong2", Text("Add Songs", none, "Add songs to Resources/Custom Songs.")),
                ("_modesText", Text("Modes", songs, "Mode")), ("_fpsText", Text("FPS Text", game, "Frame rate")));
        }

        // MusicHandler and VolumeMixer on audio, their widgets under songs and volumes; returns the song list.
        private static TMP_Dropdown Music(GameObject audio, GameObject songs, GameObject volumes, out TMP_Text[] labels)
        {
            var music = audio.AddComponent<MusicHandler>();
            var mixer = audio.AddComponent<VolumeMixer>();
            // The song list starts with no options.
            var list = Drop("Songs", songs, new string[0], music.SetMusic);
            var playAll = Btn("Play All", songs, music.ChangeMode);
            // Play All starts not interactable, and Host reports it that way until something
            // enables it.
            playAll.interactable = false;
            var pause = Btn("Pause", songs, music.Pause);
            // The label text is replaced after Btn named it "Pause", so Host finds this button by
            // "Pause" or by "Resume / Enable".
            Label(pause).text = "Resume / Enable";
            Set(music, ("_music", audio.AddComponent<AudioSource>()), ("_musicList", list),
                ("_loopMode", Btn("Loop Current", songs, music.ChangeMode)), ("_playlistMode", playAll),
                ("_pauseText", Label(pause)));
            // Actions and names are paired by position: master, SFX, music. Each slider runs from
            // 0 to 100 and starts at 100.
            var sliders = new UnityAction[] { mixer.ChangeMasterVolume, mixer.ChangeSfxVolume, mixer.ChangeMusicVolume }
                .Zip(new[] { "Master Volume", "SFX Volume", "Music Volume" }, (a, n) => Sld(n, volumes, 0, 100, a)).ToArray();
            // Each label shares its slider's name; Host's searches for sliders skip it, since they
            // look only at Selectables.
            labels = sliders.Select(s => Text(s.name, volumes)).ToArray();
            Set(mixer, ("_mixer", Mixer()), ("_masterVolume", sliders[0]), ("_sfxVolume", sliders[1]),
                ("_musicVolume", sliders[2]), ("_masterVolumeText", labels[0]), ("_sfxVolumeText", labels[1]),
                ("_musicVolumeText", labels[2]));
            return list;
        }

        /// <summary>
        /// Sets fields by name through reflection, public or not, and returns the target so calls
        /// can be chained.
        /// </summary>
        private static T Set<T>(T target, params (string Field, object Value)[] fields)
        {
            foreach (var (field, value) in fields)
            {
                var type = target.GetType();
                FieldInfo info = null;
                // Private fields belong to the class that declares them, so the walk climbs the
                // base classes until one declares the name.
                for (; info == null; type = type.BaseType)
                    info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                info.SetValue(target, value);
            }

            return target;
        }

        private static GameObject Go(string name, Object parent = null, bool active = true)
        {
            var go = new GameObject(name);
            if (parent != null)
                go.transform.SetParent(parent is Component c ? c.transform : ((GameObject) parent).transform, false);
            // Activation is set last, after parenting.
            go.SetActive(active);
            return go;
        }

        private static TMP_Text Text(string name, Object parent, string text = "", bool active = true)
        {
            var t = Go(name, parent, active).AddComponent<TextMeshProUGUI>();
            t.text = text;
            return t;
        }

        private static TMP_Text Label(Component widget)
        {
            // Includes inactive children, so a hidden label is still found.
            return widget.GetComponentInChildren<TMP_Text>(true);
        }

        private static T Style<T, TStyle>(GameObject go) where T : Component where TStyle : GuiStyle
        {
            // The style component gets the current _skin, and the widget is returned from the same
            // object.
            Set(go.AddComponent<TStyle>(), ("Skin", _skin));
            return go.GetComponent<T>();
        }

        private static Button Btn(string name, Object parent, UnityAction click, bool label = true, bool active = true)
        {
            var go = Go(name, parent, active);
            go.AddComponent<Image>();
            var button = go.AddComponent<Button>();
            // The label is a child named "Button" that shows the widget's name; this is how Host
            // finds buttons by their text.
            if (label)
                Text("Button", go, name);
            if (click != null)
                button.onClick.AddListener(click);
            return Style<Button, ButtonStyle>(go);
        }

        private static Toggle Tog(string name, Object parent, UnityAction change, bool on = false)
        {
            var go = Go(name, parent);
            var toggle = go.AddComponent<Toggle>();
            // isOn is set before the listener is added, so the starting state never calls change.
            toggle.isOn = on;
            Go("Background", go).AddComponent<Image>();
            Go("Checkmark", go).AddComponent<Image>();
            if (change != null)
                toggle.onValueChanged.AddListener(_ => change());
            return Style<Toggle, ToggleStyle>(go);
        }

        private static Slider Sld(string name, Object parent, float min, float max, UnityAction change, bool whole = true)
        {
            var go = Go(name, parent);
            var slider = go.AddComponent<Slider>();
            foreach (var part in new[] { "Background", "Fill", "Handle" })
                Go(part, go).AddComponent<Image>();
            slider.wholeNumbers = whole;
            slider.maxValue = max;
            slider.minValue = min;
            // The value starts at the maximum; the listener is added afterwards, so this start
            // calls no action.
            slider.value = max;
            if (change != null)
                slider.onValueChanged.AddListener(_ => change());
            return Style<Slider, SliderStyle>(go);
        }

        private static TMP_Dropdown Drop(string name, Object parent, string[] options, UnityAction change)
        {
            var go = Go(name, parent);
            go.AddComponent<Image>();
            var dropdown = go.AddComponent<TMP_Dropdown>();
            // An inactive template holding one Toggle item.
            var template = Go("Template", go, false);
            template.AddComponent<Image>();
            var item = Go("Item", template);
            item.AddComponent<Toggle>();
            item.AddComponent<Image>();
            // The options are added before the listener.
            dropdown.AddOptions(options.ToList());
            if (change != null)
                dropdown.onValueChanged.AddListener(_ => change());
            return Style<TMP_Dropdown, DropdownStyle>(go);
        }

        private static TMP_InputField Field(string name, Object parent, UnityAction change)
        {
            var go = Go(name, parent);
            go.AddComponent<Image>();
            var field = go.AddComponent<TMP_InputField>();
            // The "Field" child shows the field's name, which lets Host find input fields by it;
            // the "Text" child starts empty.
            Text("Field", go, name);
            Text("Text", go);
            if (change != null)
                field.onValueChanged.AddListener(_ => change());
            return Style<TMP_InputField, InputFieldStyle>(go);
        }

        // The name filter that keeps a field's button off while the field is empty.
        private static void Custom(TMP_InputField field, Button button)
        {
            var custom = Set(field.gameObject.AddComponent<CustomInputField>(), ("_button", button));
            field.onValueChanged.AddListener(_ => custom.OnValueChanged());
        }

        private static StyleData Skin()
        {
            // Each scene builder makes a new StyleData through this, with named sprites, black
            // text and five extra sprites.
            return Set(ScriptableObject.CreateInstance<StyleData>(), ("_sprite", Spr("Skin")),
                ("_transitions", new SpriteState
                {
                    highlightedSprite = Spr("Highlighted"), pressedSprite = Spr("Pressed"),
                    selectedSprite = Spr("Selected"), disabledSprite = Spr("Disabled")
                }), ("_fontColor", Color.black),
                ("_otherSprites", Enumerable.Range(0, 5).Select(i => Spr("Other " + i)).ToArray()));
        }

        private static Sprite Spr(string name)
        {
            // Sprites carry only a name; Host reads these names to tell faces from backs.
            return new Sprite { name = name };
        }

        private static ComputeShader Shader(string name)
        {
            return new ComputeShader { name = name };
        }

        private static AudioMixer Mixer()
        {
            return new AudioMixer();
        }
    }
}
