using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.UI.Extensions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Each test starts from an empty world in a folder of its own (PlayerPrefs file, Settings/),
    /// with the example's scenes and prefabs.
    /// </summary>
    public abstract class World : IDisposable
    {
        protected readonly string Folder;

        protected World()
        {
            Engine.Reset();
            // Every test rolls the same dice, so a run is repeatable.
            UnityEngine.Random.InitState(7);
            Folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Folder, "Settings"));
            Directory.SetCurrentDirectory(Folder);
            PlayerPrefs.FilePath = Path.Combine(Folder, "PlayerPrefs.json");
            // The mode that the Launcher's first start leaves (patch-5.0), in which creatures are played.
            PlayerPrefs.SetInt("GameMode", (int)Gameplay.Mode.Deathmatch);
            // Servers listen on a loopback port that nothing else holds (see Setup.NetworkManager).
            Environment.SetEnvironmentVariable("NETWORK_PORT", FreePort());
            Example.Setup.Install();
        }

        /// <summary>A loopback port that is free now.</summary>
        protected static string FreePort()
        {
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            string port = ((IPEndPoint)free.LocalEndpoint).Port.ToString();
            free.Stop();
            return port;
        }

        /// <summary>A new start of the program: the player quits (PlayerPrefs written), the world is
        /// emptied and PlayerPrefs read from its file.</summary>
        protected void Restart()
        {
            Engine.Quit();
            // Quitting, whatever is open, raises nothing.
            Assert.Empty(Engine.Errors);
            Engine.Reset();
            PlayerPrefs.FilePath = PlayerPrefs.FilePath;
        }

        /// <summary>The world is emptied, and the game's statics that a new process starts
        /// without are cleared: the picked creature, the spectating flag, the session's currency.</summary>
        public virtual void Dispose()
        {
            Engine.Reset();
            FishSelectButton.CurrentlySelectedLivingEntity = null;
            FishSelectButton.SkinId = -1;
            SpectateButton.IsSpectating = true;
            PlayerCurrency.Amount = 0;
        }
    }
}
