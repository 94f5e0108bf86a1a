using System.Diagnostics;
using System.Linq;
using Assets.Code;
using Assets.Code.GameLogic;
using Assets.Code.GameLogic.Audio;
using Assets.Code.GameLogic.Things.Foods;
using Assets.Code.GameLogic.UI.Server;
using Assets.Code.Maps;
using Assets.Code.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class ServerStartTests : World
    {
        [Fact]
        public void ServerStartLoadsTheSavedServerMapWithItsWorld()
        {
            ServerSettings.Instance[ServerSettings.S.Map] = "River map";
            Restart();

            // The program started with -server, as its own process (the command line can't be set here).
            Process run = Process.Start(new ProcessStartInfo("dotnet", "\"" + typeof(Example.Maps).Assembly.Location + "\" -server --frames 700")
            {
                WorkingDirectory = Folder,
                RedirectStandardOutput = true
            });
            string[] output = run.StandardOutput.ReadToEnd().Split('\n');
            run.WaitForExit();
            Assert.Contains("Loading scene: River map", output);
            Assert.Contains("Ran 700 frames.", output);
            // Its -server action ran after the ten seconds of loading screen, with no script failing.
            Assert.DoesNotContain(output, line => line.StartsWith("Exception:") || line.StartsWith("Error:"));

            // The same load in process: the map's Awake makes the managers and walls, its generators
            // spawn the creatures and the food.
            LoadingScreen.Load(ServerSettings.Instance[ServerSettings.S.Map], null);
            Engine.Run(700);
            Assert.Equal("River map", SceneManager.GetActiveScene().name);
            Assert.True(InGameCamera.Exists && UICamera.Exists && GFX.Exists && Audiomanager.Exists);
            Assert.Equal(4, Map.Instance.Root.GetComponents<BoxCollider>().Length);
            Assert.Equal(Map.Instance.StartCameraRoot, InGameCamera.Instance.transform.parent);
            Assert.True(Object.FindObjectsOfType<LivingEntity>().Length > 10);
            Assert.True(Bumph.Amount > 0 && Shrimp.Amount > 0);
            Assert.Empty(Engine.Errors);
        }
    }
}
