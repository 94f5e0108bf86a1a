using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Assets.Code.GameLogic.UI.Dialogues;
using Assets.Code.GameLogic.UI.Dialogues.ServerSelect;
using Assets.Code.GameLogic.UI.Server;
using Assets.Code.UI;
using Example;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>
    /// Joining a server that another program hosts on this machine: the example started with
    /// -server as a child process, this program behind the licence check as the joining player.
    /// </summary>
    public class JoinTests : World
    {
        [Fact]
        public void AServerOfAnotherProgramIsListedAndJoinedWithItsPassword()
        {
            string name = "Reef " + Guid.NewGuid().ToString("N").Substring(0, 6);
            ServerSettings.Instance[ServerSettings.S.ServerName] = name;
            ServerSettings.Instance[ServerSettings.S.Map] = "River map";
            ServerSettings.Instance[ServerSettings.S.Password] = "kelp";
            Restart();
            ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + typeof(Maps).Assembly.Location + "\" -server --frames 100000")
            {
                WorkingDirectory = Folder,
                RedirectStandardOutput = true
            };
            start.Environment["NETWORK_PORT"] = Environment.GetEnvironmentVariable("NETWORK_PORT");
            start.Environment["STEAM_PERSONA"] = "Host";
            start.Environment["PLAYERPREFS_FILE"] = Path.Combine(Folder, "ServerPrefs.json");
            List<string> output = new List<string>();
            using Process server = Process.Start(start);
            server.OutputDataReceived += (_, line) => { lock (output) output.Add(line.Data); };
            server.BeginOutputReadLine();
            Func<string, int> logged = line => { lock (output) return output.Count(l => l == line); };
            try
            {
                // Listed once the server's own client is in: its name, map and players, locked.
                Assert.True(Until(() => logged("OnServerReady: False") == 1));
                Engine.Load(() => Menus.MainMenu(false));
                Engine.Step();
                Click("Multiplayer");
                Click("Server list");
                ServerSelectItem row = null;
                Assert.True(Until(() => (row = Object.FindObjectsOfType<ServerSelectItem>().FirstOrDefault(r => r.NAME.text == name)) != null));
                Assert.Equal("River map 1/16", row.MAP.text + " " + row.PLAYERS.text);
                Assert.True(row.PasswordSprite.gameObject.activeSelf);
                Assert.DoesNotContain("kelp", row.MatchInfo.name);
                Engine.Step();
                Assert.True(row.GetComponent<tk2dUIItem>().SimulateClick());

                // The password is asked: a wrong one is refused, the right one joins.
                Join("reef");
                Assert.Contains(Object.FindObjectsOfType<Dialogue>(), d => d.label.text == "Wrong password.");
                Assert.Null(CustomNetworkManager.Instance.client);
                ServerSettingsMessage before = CustomNetworkManager.Instance.LoadedServerSettings;
                Join("kelp");

                // Logged in with the persona name (the host's table, sent every 5 s, comes with both
                // players), the map loaded through the loading screen, the server's settings got, ready.
                string[] players = { "Host", SteamFriends.GetPersonaName() };
                Assert.True(Until(() => logged("OnServerReady: False") == 2 && MultiplayerTable.Exists && MultiplayerTable.Instance.Packet?.Names.SequenceEqual(players) == true));
                Assert.True(CustomNetworkManager.IsClient && !CustomNetworkManager.IsServer);
                Assert.Equal("River map", SceneManager.GetActiveScene().name);
                Assert.Null(Object.FindObjectOfType<LoadingScreen>());
                Assert.NotSame(before, CustomNetworkManager.Instance.LoadedServerSettings);
                Assert.True(CustomNetworkManager.Instance.LocalClientToServerConnection.isReady);
                Assert.Empty(Engine.Errors);
            }
            finally
            {
                server.Kill();
                server.WaitForExit();
            }
        }

        /// <summary>Picks Join in the server list and answers the password dialogue.</summary>
        private static void Join(string password)
        {
            Click("Join");
            Engine.Step();
            Assert.True(Object.FindObjectOfType<InputDialogue>().input.SimulateTyping(password));
            MultiplayerTests.PressReturn();
        }

        private static void Click(string item)
        {
            Assert.True(MultiplayerTests.Item(item).SimulateClick());
        }

        /// <summary>Runs frames until the condition holds, for at most 30 s.</summary>
        private static bool Until(Func<bool> condition)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!condition() && clock.Elapsed.TotalSeconds < 30)
            {
                Engine.Step();
            }
            return condition();
        }
    }
}
