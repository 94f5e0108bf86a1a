using Assets.Code.GameLogic.UI.Server;
using Assets.Code.UI.Settings;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SettingsTests : World
    {
        [Fact]
        public void ControlsKeepAChangedKeyAcrossAStart()
        {
            // A new Controls starts with Sprint on LeftShift, so finding Space after Restart shows
            // the changed key was stored rather than defaulted.
            Controls controls = new GameObject("#Controls").AddComponent<Controls>();
            Assert.Equal((int)KeyCode.LeftShift, controls.Get(Controls.Setting.Sprint));

            controls.Set(Controls.Setting.Sprint, KeyCode.Space);
            Restart();

            controls = new GameObject("#Controls").AddComponent<Controls>();
            Assert.Equal((int)KeyCode.Space, controls.Get(Controls.Setting.Sprint));
            Assert.Equal(0.5f, controls.MouseIntensity);
        }

        [Fact]
        public void ASecondSettingsObjectKeepsWhatWasChangedInPlay()
        {
            ServerSettings.Instance[ServerSettings.S.ServerName] = "Reef";
            // The object comes again, as a scene holding it is loaded anew.
            ServerSettings second = new GameObject("ServerSettings").AddComponent<ServerSettings>();
            // The newest object becomes Instance, yet it must still hold the name set through the
            // earlier one.
            Assert.Same(second, ServerSettings.Instance);
            Assert.Equal("Reef", second[ServerSettings.S.ServerName]);
        }
    }
}
