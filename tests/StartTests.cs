using Assets.Code.GameLogic.UI;
using Assets.Code.UI.Settings;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class StartTests : World
    {
        [Fact]
        public void PlainStartPatchesOnceShowsTheMenuAndRefusesTheLicence()
        {
            Setup.StartFirstScene();
            // RunUntil returns false once its limit passes, so a start that never shows the menu
            // fails here.
            Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<MainMenu>() != null, 600));
            Assert.Equal("early access - v. 0.4.2.0", Object.FindObjectOfType<MainMenu>().VersionLabel.text);
            Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<Dialogue>() != null, 600));
            Assert.Equal("Empty", SceneManager.GetActiveScene().name);
            Assert.Equal("You don't have rights to play this game", Assert.Single(Object.FindObjectsOfType<Dialogue>()).label.text);
            Assert.Equal((int)KeyCode.E, Controls.Instance.Get(Controls.Setting.Action2));
            Assert.Empty(Engine.Errors);

            // The player rebinds a key that a patch set; the next start must not patch it back.
            Controls.Instance.Set(Controls.Setting.Action2, KeyCode.F);
            Restart();
            // After one start each patch is marked done with 1 in PlayerPrefs, which keeps the
            // next start from running it again.
            foreach (string patch in new[] { "patch-4.11", "patch-5.0", "patch-6.0", "patch-7.5" })
                Assert.Equal(1, PlayerPrefs.GetInt(patch));
            // The graphics defaults that the patches set are kept for the next start too.
            Assert.Equal(1f, PlayerPrefs.GetFloat("Graphics/BLOOM"));
            Setup.StartFirstScene();
            Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<Dialogue>() != null, 600));
            // F rather than E shows the second start skipped the patch that first set Action2.
            Assert.Equal((int)KeyCode.F, Controls.Instance.Get(Controls.Setting.Action2));
            Assert.Empty(Engine.Errors);
        }
    }
}
