using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Assets.Code;
using Assets.Code.GameLogic;
using Assets.Code.GameLogic.Things.Actions;
using Assets.Code.GameLogic.Things.SpecialFishes;
using Assets.Code.GameLogic.UI;
using Assets.Code.GameLogic.UI.Dialogues;
using Assets.Code.GameLogic.UI.Dialogues.Chat;
using Assets.Code.GameLogic.UI.Dialogues.ServerSelect;
using Assets.Code.GameLogic.UI.Extensions;
using Assets.Code.GameLogic.UI.Server;
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.Maps;
using Assets.Code.Things;
using Assets.Code.Things.Foods;
using Assets.Code.UI;
using Assets.Code.UI.Extensions;
using Example;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;
using PlayerController = Assets.Code.PlayerController;

namespace Game.Tests
{
    /// <summary>
    /// Multiplayer in one process: this game hosts (CustomNetworkManager.CustomHost), and a second
    /// player's game joins it through its own network client, as that game's OnClientConnect drives
    /// it (see Joiner).
    /// </summary>
    public class MultiplayerTests : World
    {
        /// <summary>
        /// Another player's game on the network: its client connects to the given address, logs in
        /// with its name and becomes ready, as OnClientConnect does, and keeps what the server sends.
        /// </summary>
        private sealed class Joiner
        {
            public readonly NetworkClient Client = new NetworkClient();
            public readonly List<MessageBase> Got = new List<MessageBase>();
            public readonly string Name;

            public Joiner(string name, string address = "127.0.0.1")
            {
                Name = name;
                Client.RegisterHandler(ServerSettingsMessage.OPCODE, m => Got.Add(m.ReadMessage<ServerSettingsMessage>()));
                Client.RegisterHandler(ServerMessage.OPCODE, m => Got.Add(m.ReadMessage<ServerMessage>()));
                Client.RegisterHandler(PlayerTableMessage.OPCODE, m => Got.Add(m.ReadMessage<PlayerTableMessage>()));
                Client.Connect(address, CustomNetworkManager.Instance.networkPort);
                Assert.True(Engine.RunUntil(() => Client.isConnected, 3));
                Client.Send(PlayerLogin.OPCODE, new PlayerLogin { Name = name });
                ClientScene.Ready(Client.connection);
                Engine.Run(2);
            }

            /// <summary>The server's end of this player's connection.</summary>
            public NetworkConnection OnServer
            {
                get { return CustomNetworkManager.Instance.Players.First(p => p.Value.Name == Name).Key; }
            }

            public IEnumerable<T> Received<T>()
            {
                return Got.OfType<T>();
            }

            /// <summary>Asks for its creature as FishSelectButton does; returns it as the server spawned it.</summary>
            public LivingEntity Play(string creature)
            {
                NetworkConnection conn = OnServer;
                ClientScene.AddPlayer(Client.connection, 0, new FishSpawnRequestMessage { livingEntityPath = "NPCS/" + creature, skin = -1 });
                Engine.Run(2);
                return CustomNetworkManager.Instance.Players[conn].LivingEntity;
            }
        }

        /// <summary>The quick host: the map scene built at once, then hosted on it.</summary>
        private static void Host()
        {
            Maps.Map("River map");
            CustomNetworkManager.Instance.CustomHost("Reef", 4, "River map", Gameplay.Mode.ALL, "");
            Engine.Run(3);
        }

        /// <summary>The server's rules in force let players (and bots where given) spawn as the named
        /// creatures at a price.</summary>
        private static void Allow(int price, bool bots, params string[] creatures)
        {
            foreach (string name in creatures)
                CustomNetworkManager.Instance.LoadedServerSettings.FishSpawnsEnabled[name] = new ServerSettingsMessage.FishSetting { AllowPlayerSpawn = true, AllowBotSpawn = bots, MaxCount = 2, Price = price };
        }

        /// <summary>The UI item of that name.</summary>
        internal static tk2dUIItem Item(string name)
        {
            return Object.FindObjectsOfType<tk2dUIItem>().First(i => i.name == name);
        }

        [Fact]
        public void HostingFromTheMenuStartsTheServerLoadsItsMapAndShowsItsSettings()
        {
            Engine.Load(() => Menus.MainMenu(false));
            Engine.Step();
            Item("Multiplayer").SimulateClick();
            Item("Create server").SimulateClick();
            Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<MapChangeButton>() != null, 30));
            Engine.Step();
            Item("Map").SimulateClick();
            Item("Create").SimulateClick();

            // Hosting starts at once with the saved settings: 0.5 of 32 players.
            Assert.Contains("\"Beta map\"", File.ReadAllText("Settings/ServerSettings.json"));
            Assert.True(CustomNetworkManager.IsServer);
            Assert.Equal(16, CustomNetworkManager.Instance.maxConnections);
            Assert.True(Engine.RunUntil(() => Map.Instance != null && Object.FindObjectOfType<LoadingScreen>() == null, 700));
            Engine.Step();
            Assert.Equal("Beta map", SceneManager.GetActiveScene().name);
            Assert.True(ServerSettingsButton.Instance.gameObject.activeSelf);
            Assert.Equal("ServerSettingDialogue(Clone)", Assert.Single(Object.FindObjectsOfType<Dialogue>()).name);
            // The host's own client logged in with its persona name and is ready; it is no client.
            PlayerInstance host = Assert.Single(CustomNetworkManager.Instance.Players.Values);
            Assert.Equal("Player", host.Name);
            Assert.Same(CustomNetworkManager.Instance.ServerToLocalClientConnection, host.Connection);
            Assert.True(CustomNetworkManager.Instance.LocalClientToServerConnection.isReady && !CustomNetworkManager.IsClient);
            Assert.Empty(Engine.Errors);

            // The dedicated start hosts the same way (its own process: the command line can't be set here).
            Process run = Process.Start(new ProcessStartInfo("dotnet", "\"" + typeof(Maps).Assembly.Location + "\" -server --frames 10")
            {
                WorkingDirectory = Folder,
                RedirectStandardOutput = true,
                Environment = { ["NETWORK_PORT"] = FreePort() }
            });
            string[] output = run.StandardOutput.ReadToEnd().Split('\n');
            run.WaitForExit();
            Assert.Contains("starting new server: max players16", output);
            Assert.Contains("Loading scene: Beta map", output);
            Assert.Contains("OnServerReady: False", output);
        }

        [Fact]
        public void AJoiningPlayerPicksTheServerLogsInWithItsNameGetsTheSettingsAndBecomesReady()
        {
            Host();
            Allow(3, false, "Salmon");
            CustomNetworkManager.Instance.LoadedServerSettings.MaxLevel = 20;

            // In the joining game's server list a click picks the row of the server (rows made here,
            // beside those the matchmaker lists: JoinTests joins a listed one).
            ServerList list = Dialogue.ShowServerList().GetComponentInChildren<ServerList>();
            ServerSelectItem[] rows = { Menus.Click<ServerSelectItem>(list, "Reef"), Menus.Click<ServerSelectItem>(list, "Kelp") };
            foreach (ServerSelectItem row in rows)
                row.List = list;
            rows[0].IP = "127.0.0.1";
            Engine.Step();
            Assert.True(rows[1].GetComponent<tk2dUIItem>().SimulateClick());
            Assert.True(rows[0].GetComponent<tk2dUIItem>().SimulateClick());
            Assert.Same(rows[0], list.Selected);
            Assert.NotEqual(Color.white, rows[0].Background.color);
            Assert.Equal(Color.white, rows[1].Background.color);

            Joiner guest = new Joiner("Guest", list.Selected.IP);
            Assert.Equal(2, CustomNetworkManager.Instance.Players.Count);
            Assert.Same(guest.OnServer, CustomNetworkManager.Instance.Players[guest.OnServer].Connection);
            Assert.True(guest.OnServer.isReady);
            ServerSettingsMessage settings = Assert.Single(guest.Received<ServerSettingsMessage>());
            Assert.Equal(20, settings.MaxLevel);
            Assert.Equal(ServerSettings.Instance[ServerSettings.F.ExperienceRate], settings.ExperienceRate);
            ServerSettingsMessage.FishSetting salmon = Assert.Single(settings.FishSpawnsEnabled).Value;
            Assert.True(salmon.AllowPlayerSpawn && !salmon.AllowBotSpawn);
            Assert.Equal(3, salmon.Price);
            // The host's own client stays the only one of this game: it is still no client.
            Assert.False(CustomNetworkManager.IsClient);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void PlayersCreaturesSpawnOnTheServerAndTheirCommandsComeBackAsRpcs()
        {
            Host();
            Allow(0, false, "Salmon", "Trout");
            Joiner guest = new Joiner("Guest");

            // The guest's request reaches OnServerAddPlayer: its creature, at one of the species' spawns, is its own.
            LivingEntity trout = guest.Play("Trout");
            Assert.IsType<Trout>(trout);
            Assert.Contains(Map.Instance.ActiveSpawns.First(s => s.Key.name == "Trout").Value, s => Vector3.Distance(s.transform.position, trout.Home) <= s.range * 1.3f);
            Assert.Same(guest.OnServer, trout.GetComponent<NetworkIdentity>().connectionToClient);
            Assert.True(trout.isClient && !trout.hasAuthority && !trout.isLocalPlayer);
            LivingEntity salmon = Play.Pick("Salmon");
            Assert.True(salmon.isLocalPlayer && salmon.hasAuthority);
            // The server's food exists for the clients.
            Food[] food = Object.FindObjectsOfType<Food>();
            Assert.NotEmpty(food);
            Assert.All(food, f => Assert.True(f.GetComponent<NetworkIdentity>().isClient));

            // The host's bite is a CmdEvent whose RpcEvent bites, and that bite's CmdDealDamage hurts.
            trout.transform.position = salmon._eater.transform.position + salmon.transform.forward * 0.15f;
            float full = trout.Health;
            Input.SetKey(KeyCode.Mouse0, true);
            Engine.Run(20);
            Input.SetKey(KeyCode.Mouse0, false);
            Assert.True(Engine.RunUntil(() => trout.Health < full, 30));

            // The guest's bite reaches the server, whose RpcEvent bites with the guest's creature;
            // the damage is the guest's game's own command (its creature is not the host's to move).
            float health = salmon.Health;
            trout.CallCmdEvent(trout.GetComponent<NetworkIdentity>(), salmon.GetComponent<NetworkIdentity>(), ThingAction.Type.Bite);
            Assert.Same(salmon, trout.BittenInto);
            Assert.Equal(health, salmon.Health);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void SavedServerRulesReachTheClientsCountDownTenSecondsAndResetTheEcosystem()
        {
            Host();
            Joiner guest = new Joiner("Guest");
            // The dialogue lists a row per creature with its defaults: players for the playable,
            // bots for the Blue kinds and crabs.
            Dialogue dialogue = Dialogue.ShowServerSettings();
            Engine.Step();
            Assert.Equal(Maps.Creatures.Count, dialogue.GetComponentsInChildren<ServerSettingsCreatureListItem>().Length);
            ServerSettingsCreatureListItem row = Row(dialogue, "Salmon");
            ServerSettingsMessage.FishSetting rules = CustomNetworkManager.Instance.ChangedServerSettings.FishSpawnsEnabled["Salmon"];
            Assert.Equal("True False 1 0", rules.AllowPlayerSpawn + " " + rules.AllowBotSpawn + " " + rules.MaxCount + " " + rules.MinCount);
            Assert.Equal(new[] { "Salmon", "1", "/", "0" }, new[] { row.Name.text, row.MaxCount.text, row.MinCount.text, row.Price.text });
            Assert.True(CustomNetworkManager.Instance.ChangedServerSettings.FishSpawnsEnabled["Trout"].AllowBotSpawn);

            // A held button steps faster the longer it is held (3 steps in 10 frames, 11 in 20); the
            // maximum stays one over the minimum while players may spawn.
            Hold(row.MaxPlus, 10);
            Assert.Equal(4, rules.MaxCount);
            Hold(row.MaxPlus, 20);
            Assert.Equal(15, rules.MaxCount);
            Hold(row.MinPlus, 90);
            Assert.Equal(rules.MaxCount - 1, rules.MinCount);
            Hold(row.MinMinus, 7);
            Assert.True(row.AllowBots.GetComponent<tk2dUIItem>().SimulateClick());
            Assert.True(rules.AllowBotSpawn);
            Assert.Equal(rules.MinCount.ToString(), row.MinCount.text);
            // Players may no longer play Salmon, and Trout costs 2.
            Assert.True(row.AllowPlayers.GetComponent<tk2dUIItem>().SimulateClick());
            Hold(Row(dialogue, "Trout").PricePlus, 7);
            Assert.Equal("2", Row(dialogue, "Trout").Price.text);

            Object food = Object.FindObjectOfType<Food>().gameObject;
            Assert.True(dialogue.transform.Find("Save").GetComponent<tk2dUIItem>().SimulateClick());
            Assert.Same(CustomNetworkManager.Instance.ChangedServerSettings, CustomNetworkManager.Instance.LoadedServerSettings);
            Engine.Step();
            Assert.Equal(rules.MinCount, guest.Received<ServerSettingsMessage>().Last().FishSpawnsEnabled["Salmon"].MinCount);
            Assert.Equal("Server host has changed the rules.\nEcosystem will be reset in 10 seconds.", Object.FindObjectOfType<NotifyDialogue>().label.text);
            Engine.Run(62);
            Assert.Equal("Server host has changed the rules.\nEcosystem will be reset in 9 seconds.", Object.FindObjectOfType<NotifyDialogue>().label.text);
            Assert.True(Engine.RunUntil(() => guest.Received<ServerMessage>().Any(m => m.Message == "Ecosystem has been reset."), 560));
            Assert.Equal(11, guest.Received<ServerMessage>().Count());
            Assert.True(food == null);
            Assert.Equal("Ecosystem has been reset.", Object.FindObjectOfType<NotifyDialogue>().label.text);

            // The new ecosystem has the bots the rules allow, no others.
            Assert.True(Engine.RunUntil(() => Object.FindObjectsOfType<Salmon>().Length > 1, 130));
            Assert.All(Object.FindObjectsOfType<LivingEntity>(), e => Assert.True(CustomNetworkManager.Instance.LoadedServerSettings.FishSpawnsEnabled[e.name.Replace("(Clone)", "")].AllowBotSpawn));

            // The host's pick follows them: Salmon is not for players, Trout too dear, Pike free.
            FishSelectFilterButton filter = Object.FindObjectOfType<FishSelectFilterButton>();
            Assert.True(filter.GetComponent<tk2dUIItem>().SimulateClick());
            Engine.Step();
            foreach (string refused in new[] { "Salmon", "Trout" })
            {
                Play.Select(filter, refused);
                Assert.True(filter.PlayButton.GetComponent<tk2dUIItem>().SimulateClick());
                Engine.Run(2);
                Assert.True(PlayerController.Instance == null);
            }
            Assert.IsType<Pike>(Play.Pick("Pike"));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TheHostSendsThePlayerTableEveryFiveSecondsAndChatLinesShowAsBubbles()
        {
            Resources.Load<GameObject>("#UICamera").GetComponentInChildren<ChatInterfaces>(true).container.localPosition = Vector3.up * 5f;
            Host();
            Allow(0, false, "Salmon", "Trout");
            Joiner guest = new Joiner("Guest");
            guest.Play("Trout").Level = 3;
            LivingEntity salmon = Play.Pick("Salmon");

            // Return opens the chat; Return on an empty line sends nothing and closes it.
            ChatInterfaces chat = ChatInterfaces.Instance;
            PressReturn();
            Assert.True(chat.gameObject.activeSelf);
            Assert.Equal(Vector3.up * 5f, chat.container.localPosition);
            PressReturn();
            Assert.False(chat.gameObject.activeSelf);
            Assert.Null(Object.FindObjectOfType<Bubble>());

            // Opened again, it sends the typed line on Return: the host's creature says it.
            PressReturn();
            Assert.True(chat.TextInput.SimulateTyping("hello reef"));
            PressReturn();
            Assert.False(chat.gameObject.activeSelf);
            Assert.Contains(chat.container.GetComponentsInChildren<tk2dTextMesh>(true), t => t.text == "^c9959Player:^c9999 hello reef");
            Bubble bubble = Object.FindObjectOfType<Bubble>();
            Assert.Equal("hello reef", bubble.Text);
            Assert.True(Vector3.Distance(salmon._eater.transform.position, bubble.transform.position) < 0.2f);

            // Five seconds after hosting the table goes to every client: names, creatures, levels,
            // pings (the host's own link has no transport to time).
            Assert.True(Engine.RunUntil(() => guest.Received<PlayerTableMessage>().Any(), 300));
            PlayerTableMessage table = guest.Received<PlayerTableMessage>().Single();
            Assert.Equal(new[] { "Player", "Guest" }, table.Names);
            Assert.Equal(new[] { "Salmon", "Trout" }, table.Fish);
            Assert.Equal(new[] { salmon.Level, 3 }, table.Levels);
            Assert.Equal(new[] { 0, 33 }, table.Pings);
            Engine.Step();
            MultiplayerTable shown = MultiplayerTable.Instance;
            MultiplayerTableUnit[] rows = shown.container.GetComponentsInChildren<MultiplayerTableUnit>(true).Where(u => u != shown.Example).ToArray();
            Assert.Equal(new[] { "Player Salmon 1 0", "Guest Trout 3 33" }, rows.Select(u => u.Name.text + " " + u.Fish.text + " " + u.Level.text + " " + u.Ping.text));
            Assert.True(rows[0].sprite.gameObject.activeSelf && !rows[1].sprite.gameObject.activeSelf);
            // Shown while Tab is held.
            Assert.False(shown.transform.GetChild(0).gameObject.activeSelf);
            Input.SetKey(KeyCode.Tab, true);
            Engine.Step();
            Assert.True(shown.transform.GetChild(0).gameObject.activeSelf);
            Input.SetKey(KeyCode.Tab, false);
            Assert.True(Engine.RunUntil(() => guest.Received<PlayerTableMessage>().Count() == 2, 300));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TheMenuShowsThePlayersOnlineAndTheQuickMessageWheelPicksTheWayTheMouseWent()
        {
            Engine.Load(() => Menus.MainMenu(false));
            // The game's Steam manager, whose Update has Steam's answers delivered each frame (the
            // stand-in's SteamManager delivers them only when asked).
            Assert.NotNull(SteamStatsAndAchievements.Instance);
            Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<PlayersIngame>().GetComponent<tk2dTextMesh>().text == "1 players online", 70));

            Maps.Map("River map");
            Engine.Step();
            ComunicationInterface wheel = Object.FindObjectOfType<ComunicationInterface>();
            List<ComunicationInterface.Selected> picked = new List<ComunicationInterface.Selected>();
            wheel.OnSelect += picked.Add;
            foreach (Vector3 move in new[] { new Vector3(0f, 40f), new Vector3(-40f, 10f), new Vector3(5f, 5f) })
            {
                Input.mousePosition = new Vector3(300f, 200f);
                Input.SetKey(KeyCode.G, true);
                Engine.Step();
                Input.mousePosition += move;
                Engine.Run(10);
                Input.SetKey(KeyCode.G, false);
                Engine.Step();
            }
            // Released in the middle, nothing is picked.
            Assert.Equal(new[] { ComunicationInterface.Selected.Top, ComunicationInterface.Selected.Left }, picked);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void LeavingPlayersCreaturesBreakIntoMeatAndExitShutsTheHostDown()
        {
            Host();
            Allow(0, false, "Salmon", "Trout");
            Joiner ann = new Joiner("Ann"), bob = new Joiner("Bob");
            LivingEntity annFish = ann.Play("Trout"), bobFish = bob.Play("Salmon");
            int meat = Object.FindObjectsOfType<Meat>().Length;

            // A disconnect, and a player removal, break the player's creature into meat; a disconnect
            // drops the player, a removal leaves it logged in without a creature.
            NetworkConnection annOnServer = ann.OnServer;
            ann.Client.Disconnect();
            Assert.True(Engine.RunUntil(() => annFish == null, 3));
            Assert.False(CustomNetworkManager.Instance.Players.ContainsKey(annOnServer));
            Assert.True(Object.FindObjectsOfType<Meat>().Length > meat);
            meat = Object.FindObjectsOfType<Meat>().Length;
            Assert.True(ClientScene.RemovePlayer(0));
            Assert.True(Engine.RunUntil(() => bobFish == null, 3));
            Assert.True(Object.FindObjectsOfType<Meat>().Length > meat);
            Assert.Equal(new[] { "Player", "Bob" }, CustomNetworkManager.Instance.Players.Values.Select(p => p.Name));
            Assert.Null(CustomNetworkManager.Instance.Players[bob.OnServer].LivingEntity);

            // Exit from the in-game menu shuts the server down, which disconnects its clients.
            Assert.True(Item("Exit").SimulateClick());
            Assert.True(Engine.QuitRequested && !CustomNetworkManager.IsServer);
            Engine.Step();
            Assert.False(bob.Client.isConnected);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void MainMenuShutsTheHostDownAndAJoinThatFindsNoServerShowsDisconnected()
        {
            Host();
            Joiner guest = new Joiner("Guest");
            // The main menu (whose licence check, later, refuses as always).
            Assert.True(Item("Main menu").SimulateClick());
            Assert.False(CustomNetworkManager.IsServer);
            Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<MainMenu>() != null && Object.FindObjectOfType<LoadingScreen>() == null, 10));
            Assert.False(guest.Client.isConnected);

            // The server is gone: joining it, the client is told it is disconnected.
            CustomNetworkManager.Instance.StartClient();
            Engine.Step();
            Assert.Contains(Object.FindObjectsOfType<Dialogue>(), d => d.label.text == "Disconnected from server.");
            Assert.True(CustomNetworkManager.Instance.client == null && !CustomNetworkManager.IsClient);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void EveryMessageReadsBackWhatWasWritten()
        {
            ServerSettings.Instance[ServerSettings.F.ExperienceRate] = 2.5f;
            ServerSettingsMessage settings = new ServerSettingsMessage { MaxLevel = 42 };
            settings.FishSpawnsEnabled["Shark"] = new ServerSettingsMessage.FishSetting { AllowBotSpawn = true, MinCount = 200, MaxCount = 200, Price = 65535 };
            settings.FishSpawnsEnabled["Salmon"] = new ServerSettingsMessage.FishSetting { AllowPlayerSpawn = true, MaxCount = 7, Price = 12 };
            ServerSettingsMessage read = RoundTrip(settings);
            // The experience rate sent is the server's setting.
            Assert.Equal(2.5f, read.ExperienceRate);
            Assert.Equal(42, read.MaxLevel);
            Assert.Equal(new[] { "Shark True False 200 200 65535", "Salmon False True 0 7 12" }, read.FishSpawnsEnabled.Select(k => k.Key + " " + k.Value.AllowBotSpawn + " " + k.Value.AllowPlayerSpawn + " " + k.Value.MinCount + " " + k.Value.MaxCount + " " + k.Value.Price));

            PlayerTableMessage table = RoundTrip(new PlayerTableMessage { Names = new[] { "Ann", "Bob" }, Fish = new[] { "Shark", "-" }, Levels = new[] { 7, 0 }, Pings = new[] { 33, 120 } });
            Assert.Equal(new[] { "Ann", "Bob", "Shark", "-" }, table.Names.Concat(table.Fish));
            Assert.Equal(new[] { 7, 0, 33, 120 }, table.Levels.Concat(table.Pings));
            Assert.Equal("Ann", RoundTrip(new PlayerLogin { Name = "Ann" }).Name);
            Assert.Equal("Ecosystem has been reset.", RoundTrip(new ServerMessage { Message = "Ecosystem has been reset." }).Message);
            foreach (int skin in new[] { -1, 2 })
            {
                FishSpawnRequestMessage request = RoundTrip(new FishSpawnRequestMessage { livingEntityPath = "NPCS/Shark", skin = skin });
                Assert.Equal("NPCS/Shark " + skin, request.livingEntityPath + " " + request.skin);
            }
        }

        private static T RoundTrip<T>(T message) where T : MessageBase, new()
        {
            NetworkWriter writer = new NetworkWriter();
            message.Serialize(writer);
            T read = new T();
            read.Deserialize(new NetworkReader(writer.ToArray()));
            return read;
        }

        [Fact]
        public void TheLoadedRulesDecideWhatPlayersMayPickAtWhatPriceWhatBotsLiveAndTheMaxLevel()
        {
            Host();
            ServerSettingsMessage rules = CustomNetworkManager.Instance.LoadedServerSettings;
            Allow(0, false, "Salmon");
            Allow(5, true, "Trout");
            rules.FishSpawnsEnabled["Trout"].MinCount = 1;
            rules.MaxLevel = 3;

            // The server's prices: dearer than the host's coins (none), or not listed by the server, is refused.
            FishSelectFilterButton filter = Object.FindObjectOfType<FishSelectFilterButton>();
            Assert.True(filter.GetComponent<tk2dUIItem>().SimulateClick());
            Engine.Step();
            Play.Select(filter, "Trout");
            Assert.Equal("5", filter.Price.text);
            Assert.Equal(Color.red, filter.Price.color);
            Assert.True(filter.PlayButton.GetComponent<tk2dUIItem>().SimulateClick());
            Play.Select(filter, "Placoderm");
            Assert.True(filter.PlayButton.GetComponent<tk2dUIItem>().SimulateClick());
            Engine.Run(3);
            Assert.True(PlayerController.Instance == null && FishSelectButton.CurrentlySelectedLivingEntity == null);
            Play.Select(filter, "Salmon");
            Assert.Equal("Free", filter.Price.text);
            Assert.True(filter.PlayButton.GetComponent<tk2dUIItem>().SimulateClick());
            Assert.True(Engine.RunUntil(() => PlayerController.Instance != null, 5));
            LivingEntity player = PlayerController.Instance.CurrentLivingEntity;
            Assert.IsType<Salmon>(player);

            // Online the levels stop at the server's maximum.
            player.Experience += 10f;
            Assert.Equal(3, player.Level);

            // Bots live only as the creatures the rules allow, as many as their minimum.
            Engine.Run(270);
            Assert.Equal(new[] { "Salmon", "Trout" }, Object.FindObjectsOfType<LivingEntity>().Select(e => e.GetType().Name).OrderBy(n => n));

            // The host's creature dies; its body still floats when the menu opens five seconds later,
            // and the next pick, too, spawns through the server as the host's player.
            player.TakeDamage(player.Health + 0.01f, Object.FindObjectOfType<Trout>(), LivingEntity.DamageType.Normal);
            Assert.True(Engine.RunUntil(() => !PlaytimeMenu.STATE, 320));
            Assert.True(player != null);
            LivingEntity second = Play.Pick("Salmon");
            Assert.True(second != player && second.isLocalPlayer && second.hasAuthority);
            PlayerInstance host = CustomNetworkManager.Instance.Players[CustomNetworkManager.Instance.ServerToLocalClientConnection];
            Assert.Same(second, host.LivingEntity);
            Assert.Equal("Player", host.Name);

            // A request for a creature that is not there spawns nothing.
            Joiner guest = new Joiner("Guest");
            Assert.Null(guest.Play("Kraken"));
            Assert.Empty(Engine.Errors);
        }

        /// <summary>The server settings' row of a creature, as the dialogue's list shows it.</summary>
        private static ServerSettingsCreatureListItem Row(Dialogue dialogue, string creature)
        {
            return dialogue.GetComponentsInChildren<ServerSettingsCreatureListItem>().Single(r => r.Entity != null && r.Entity.name == creature);
        }

        /// <summary>The user presses and releases Return.</summary>
        internal static void PressReturn()
        {
            Input.SetKey(KeyCode.Return, true);
            Engine.Step();
            Input.SetKey(KeyCode.Return, false);
            Engine.Step();
        }

        /// <summary>The user holds the button down for the frames, then lets go.</summary>
        private static void Hold(tk2dUIItem button, int frames)
        {
            button.SimulatePress();
            Engine.Run(frames);
            button.SimulateRelease();
            Engine.Step();
        }
    }
}
