/*
 * Tests that drive the menus, settings, dialogues, creature select and in-game menu. They click UI
 * items by name, press keys for one frame and step the engine between actions. Persistence is
 * checked with QuitAndStart: Restart ends the scene and writes PlayerPrefs, then NewProcess
 * re-runs Graphics' static constructor and zeroes the volumes, as a fresh program start would.
 * Tests change shared prefabs and statics (prices, skins, achievement locks, resolutions, scene
 * names), and Dispose puts these back after base.Dispose, so the next test starts from the same
 * state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using Assets.Code;
using Assets.Code.GameLogic;
using Assets.Code.GameLogic.Audio;
using Assets.Code.GameLogic.UI.Dialogues;
using Assets.Code.GameLogic.UI.Dialogues.ServerSelect;
using Assets.Code.GameLogic.UI.Extensions;
using Assets.Code.GameLogic.UI.Server;
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.Maps;
using Assets.Code.UI;
using Assets.Code.UI.Extensions;
using Assets.Code.UI.Settings;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Button = Assets.Code.UI.Button;
using Graphics = Assets.Code.GameLogic.UI.Settings.Graphics;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>
    /// The menus, settings and dialogues, run behind the licence check: the main menu scene
    /// without OnlineState, and the in-game menu of a map.
    /// </summary>
    public class MenuTests : World
    {
        /// <summary>
        /// The real resolution list is captured when the instance is made, before any test replaces
        /// Screen.resolutions. Dispose restores it, and one test reuses its first entry.
        /// </summary>
        private readonly Resolution[] _resolutions = Screen.resolutions;

        public override void Dispose()
        {
            base.Dispose();
            // The statics and shared prefabs these tests change.
            foreach (LivingEntity creature in Maps.Creatures)
            {
                // Price tests assign Cost and SurivivalCost on the shared prefabs, so both go back
                // to 0.
                creature.Cost = creature.SurivivalCost = 0;
                creature.Skins.Clear();
                // The second argument of DestroyImmediate allows removing components from prefab
                // assets, which the survival test locks with an achievement.
                foreach (RequiresAchievement lockedBy in creature.GetComponents<RequiresAchievement>())
                    Object.DestroyImmediate(lockedBy, true);
            }
            Steamworks.SteamUserStats.ResetForTests();
            Screen.resolutions = _resolutions;
            NewGameClick.SinglePlayerScenename = "River map";
            PlayerCurrency.SurvivalAmount = -1f;
            LoadingScreen.SceneName = "MainMenu";
            // The graphics settings of a new install.
            PlayerPrefs.DeleteAll();
            NewProcess();
        }

        /// <summary>The main menu scene as behind the licence check, after its first frame.</summary>
        private static void Menu()
        {
            // One Step after loading lets the menu's objects run their first frame before anything
            // is clicked.
            Engine.Load(() => Menus.MainMenu(false));
            Engine.Step();
        }

        /// <summary>The part of that name, shown or not.</summary>
        private static T Find<T>(string name) where T : Component
        {
            // The search walks every root, including inactive children, so hidden panels can be
            // found. First throws if no part has the name, and picks the first match if several
            // do.
            return Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).SelectMany(t => t.GetComponentsInChildren<T>(true)).First(c => c.name == name);
        }

        /// <summary>The player clicks the live UI item of that name.</summary>
        private static void Click(string name)
        {
            // The click must be accepted, so a click on a hidden or refused item fails the test at
            // this point.
            Assert.True(Find<tk2dUIItem>(name).SimulateClick());
        }

        /// <summary>The player opens the column buttons in turn, a frame each.</summary>
        private static void Open(params string[] buttons)
        {
            // A frame after each click lets the panel opened by one button exist before the next
            // button in it is clicked.
            foreach (string name in buttons)
            {
                Click(name);
                Engine.Step();
            }
        }

        /// <summary>
        /// The key is down for exactly one frame.
        /// </summary>
        private static void Press(KeyCode key)
        {
            Input.SetKey(key, true);
            Engine.Step();
            Input.SetKey(key, false);
        }

        /// <summary>
        /// The program quits as the engine quits (every object destroyed, PlayerPrefs written), then
        /// starts again as a new process.
        /// </summary>
        private void QuitAndStart()
        {
            // The order matters: Restart first, so PlayerPrefs are written, then NewProcess reads
            // them back.
            Restart();
            NewProcess();
        }

        /// <summary>
        /// The static state of a new process: Graphics reads its settings anew (its static
        /// constructor runs again), no volumes yet.
        /// </summary>
        private static void NewProcess()
        {
            // The dynamic method is attached to Graphics' module, with visibility checks skipped,
            // and simply calls its type initializer. This runs the static constructor a second
            // time, which the runtime would not do by itself.
            DynamicMethod start = new DynamicMethod("NewProcess", null, Type.EmptyTypes, typeof(Graphics).Module, true);
            ILGenerator il = start.GetILGenerator();
            il.Emit(OpCodes.Call, typeof(Graphics).TypeInitializer);
            il.Emit(OpCodes.Ret);
            start.Invoke(null, null);
            // Both volumes are reset to 0, so only values read back from the saved settings can
            // make them non-zero.
            Audiomanager.MusicVolume = Audiomanager.SoundVolume = 0f;
        }

        private static List<FishSelectButton> CreatureList(FishSelectFilterButton filter)
        {
            // The filter's private Buttons list is read by reflection, giving the creature rows in
            // display order.
            return (List<FishSelectButton>)Menus.Field(filter, "Buttons").GetValue(filter);
        }

        private static void Spawn(FishSelectFilterButton filter)
        {
            // The click on Play must be accepted even when the spawn is then refused, so refusal
            // is checked through the selection state.
            Assert.True(filter.PlayButton.GetComponent<tk2dUIItem>().SimulateClick());
        }

        [Fact]
        public void MenuColumnsOpenTheirPanelsWhileTheRestGivesWay()
        {
            Menu();
            DefaultContent content = Object.FindObjectOfType<DefaultContent>();
            SpriteRenderer slide = Object.FindObjectOfType<MainMenuImage>().GetComponentInChildren<SpriteRenderer>();
            // Fixed dark and light colours make the slide's colour after a column opens
            // predictable.
            Object.FindObjectOfType<MainMenuImage>().Dark = Color.black;
            Object.FindObjectOfType<MainMenuImage>().Light = Color.white;
            Object.FindObjectOfType<LinkButton>().url = "https://example.com/early-access";
            Button settings = Find<Button>("Settings"), video = Find<Button>("Video"), controls = Find<Button>("Controls");
            Assert.True(content.SinglePlayer.activeSelf && !content.MultiPlayer.activeSelf);

            Click("Multiplayer");
            Assert.True(!content.SinglePlayer.activeSelf && content.MultiPlayer.activeSelf);
            Click("Singleplayer");
            Assert.True(content.SinglePlayer.activeSelf && !content.MultiPlayer.activeSelf);

            Click("Settings");
            // Forty frames let the panel animations finish before scales and colours are checked.
            Engine.Run(40);
            // Opening Settings fills the middle panel, adds an arrow to its label, shrinks the
            // default content and popup to zero, and darkens the slide toward black.
            Assert.Same(settings.NextAnchor, Button.MiddlePanel);
            Assert.Equal(Vector3.one, settings.NextAnchor.transform.localScale);
            Assert.Equal("Settings >", settings.GetComponent<tk2dTextMesh>().text);
            Assert.Equal(Vector3.zero, content.transform.localScale);
            Assert.Equal(Vector3.zero, Object.FindObjectOfType<EarlyAccessPopup>().transform.localScale);
            Assert.True(slide.color.r < 0.1f && slide.color.a == 1f);

            // Video and Controls share the right panel, so opening Controls hides Video's panel
            // and removes Video's arrow.
            Click("Video");
            Engine.Run(40);
            Assert.Same(video.NextAnchor, Button.RightPanel);
            Click("Controls");
            Engine.Run(40);
            Assert.Same(controls.NextAnchor, Button.RightPanel);
            Assert.False(video.NextAnchor.gameObject.activeSelf);
            Assert.Equal("Video", video.GetComponent<tk2dTextMesh>().text);

            // A click on the open column closes it and the one to its right.
            Click("Settings");
            Engine.Run(40);
            // Closing Settings clears both static panels, restores the content's scale and
            // brightens the slide again.
            Assert.Null(Button.MiddlePanel);
            Assert.Null(Button.RightPanel);
            Assert.False(settings.NextAnchor.gameObject.activeSelf || controls.NextAnchor.gameObject.activeSelf);
            Assert.Equal("Settings", settings.GetComponent<tk2dTextMesh>().text);
            Assert.Equal(Vector3.one, content.transform.localScale);
            Assert.True(slide.color.r > 0.9f);

            Click("Link");
            // The link's click is checked through the last URL recorded as opened.
            Assert.Equal("https://example.com/early-access", Application.OpenedUrls.Last());
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TheChosenMapLoadsThroughTheLoadingScreenAndTheTutorialGoesOn()
        {
            Menu();
            // Picking Beta shows its selection mark and removes River's.
            Click("Beta map");
            Engine.Step();
            Assert.True(Find<SinglePlayerMapSelect>("Beta map").Selected.gameObject.activeSelf);
            Assert.False(Find<SinglePlayerMapSelect>("River map").Selected.gameObject.activeSelf);

            Click("Tutorial");
            // Up to 700 frames are allowed for the loading screen and the map scene before the
            // first tutorial step appears.
            Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<TutorialDialogue>() != null, 700));
            Assert.Equal("Beta map", SceneManager.GetActiveScene().name);
            Assert.NotNull(Map.Instance);
            // Inside the map the UI camera has no AudioListener; the in-game menu test shows it
            // returning on the main menu.
            Assert.Null(UICamera.Instance.GetComponent<AudioListener>());
            Assert.Equal("Welcome", Object.FindObjectOfType<TutorialDialogue>().Title.text);

            // Space closes a step: it counts as seen and the next one shows.
            Press(KeyCode.Space);
            Engine.Step();
            Assert.Equal("Swimming", Assert.Single(Object.FindObjectsOfType<TutorialDialogue>()).Title.text);
            // The seen step is saved under Tutorial/Step as 1.
            Assert.Equal(1, PlayerPrefs.GetInt("Tutorial/Step"));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void CreatureSelectListsByCostShowsTheChoiceAndSpawnsOnlyWhatIsPaidFor()
        {
            // The prefabs' prices, the dearest first; the second cheapest has a skin.
            for (int i = 0; i < Maps.Creatures.Count; i++)
                Maps.Creatures[i].Cost = Maps.Creatures.Count - i;
            LivingEntity second = Maps.Creatures[Maps.Creatures.Count - 2], skin = Maps.Creatures[0];
            second.Skins.Add(skin);
            // The map is built after the prefabs are changed, so the select reads the new prices
            // and skin.
            Maps.Map();
            Engine.Step();
            FishSelectFilterButton filter = Object.FindObjectOfType<FishSelectFilterButton>();
            Assert.False(PlaytimeMenu.STATE);

            Click("Creatures");
            Engine.Step();
            List<FishSelectButton> list = CreatureList(filter);
            Assert.Equal(Enumerable.Reverse(Maps.Creatures), list.Select(b => b.ThisLivingEntity));
            // The first row shown is the last prefab, priced 1. It has no skin, so NextSkin stays
            // hidden.
            Assert.Equal("1", filter.Price.text);
            Assert.False(filter.NextSkin.gameObject.activeSelf);

            // Row 1 is the second to last prefab. Its price of 2 shows in red at this point,
            // before any money is given.
            Assert.True(list[1].GetComponent<tk2dUIItem>().SimulateClick());
            Assert.Equal(1, filter.Selected);
            Assert.Equal("2", filter.Price.text);
            Assert.Equal(Color.red, filter.Price.color);
            Assert.Equal(second.Skin.ToString(), filter.SKIN.text);
            // The skins cycle both ways through the base creature.
            Assert.True(filter.NextSkin.SimulateClick());
            Assert.Equal(skin.Cost.ToString(), filter.Price.text);
            Assert.True(filter.NextSkin.SimulateClick());
            Assert.Equal("2", filter.Price.text);
            Assert.True(filter.PreviousSkin.SimulateClick());
            Assert.Equal(skin.Cost.ToString(), filter.Price.text);

            // Refused while the player cannot pay; chosen, with its skin, once they can.
            Spawn(filter);
            // With the skin's price showing and no money, the play click selects nothing and the
            // playtime menu stays closed.
            Assert.Null(FishSelectButton.CurrentlySelectedLivingEntity);
            Assert.False(PlaytimeMenu.STATE);
            PlayerCurrency.Amount = 2;
            Spawn(filter);
            // With 2 to spend, the base prefab is selected with SkinId 0, and the playtime state
            // starts without spectating.
            Assert.Same(second, FishSelectButton.CurrentlySelectedLivingEntity);
            Assert.Equal(0, FishSelectButton.SkinId);
            Assert.True(PlaytimeMenu.STATE);
            Assert.False(SpectateButton.IsSpectating);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void DifficultyAndGameModeAreSavedAndReadBackOnTheNextStart()
        {
            Menu();
            // A fresh start is on Easy. The Hard radio button then shows its private _on marker.
            Assert.Equal(Gameplay.Difficult.Easy, Gameplay.Instance.Difficulty);
            Click("Hard");
            Engine.Step();
            Assert.Equal(Gameplay.Difficult.Hard, Gameplay.Instance.Difficulty);
            Assert.True(((GameObject)Menus.Field(Find<RadioButton>("Hard"), "_on").GetValue(Find<RadioButton>("Hard"))).activeSelf);

            // The Gameplay panel's button toggles Easy and Normal; any other goes to Easy.
            Open("Settings", "Gameplay");
            // The panel's label first reads the Hard picked by the radio button. Clicks then go
            // from Hard to Easy, and from Easy to Normal.
            Assert.Equal("Hard", Find<tk2dTextMesh>("Difficulty").text);
            Click("Difficulty");
            Assert.Equal("Easy", Find<tk2dTextMesh>("Difficulty").text);
            Click("Difficulty");
            Assert.Equal(Gameplay.Difficult.Normal, Gameplay.Instance.Difficulty);

            // Choosing Survival mode turns off the EnableCurrency rule at once.
            Gameplay.Instance.GameMode = Gameplay.Mode.Survival;
            Assert.False(Gameplay.Instance[Gameplay.B.EnableCurrency]);
            QuitAndStart();

            // The group shows the saved choice from its next physics step.
            Menu();
            Engine.Run(3);
            Assert.Equal(Gameplay.Difficult.Normal, Gameplay.Instance.Difficulty);
            Assert.Equal(Gameplay.Mode.Survival, Gameplay.Instance.GameMode);
            // After the restart, Survival's rules are read back with it: eggs on and a maximum
            // level of 999999.
            Assert.True(Gameplay.Instance[Gameplay.B.EnableEggs]);
            Assert.Equal(999999, Gameplay.Instance[Gameplay.I.MaxLevel]);
            RadioButton normal = Find<RadioButton>("Normal");
            Assert.True(((GameObject)Menus.Field(normal, "_on").GetValue(normal)).activeSelf);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void VideoControlAndSoundSettingsAreAppliedSavedAndReadBack()
        {
            // Resolution 1 becomes a known 1280 × 720 entry, so Apply can be checked against
            // Screen.width.
            Screen.resolutions = new[] { _resolutions[0], new Resolution { width = 1280, height = 720, refreshRate = 60 } };
            Menu();
            Open("Settings", "Video");
            // The fog knob dragged to 40% of its track (50 wide: 2.5 units).
            FogDistanceSlider fog = Object.FindObjectOfType<FogDistanceSlider>();
            // A knob at x = 1 on a 2.5-unit track is 1 / 2.5 = 0.4.
            fog.Slider.transform.localPosition = new Vector3(1f, 0f, 0f);
            Engine.Step();
            Assert.Equal(0.4f, Graphics.FogDistance, 4);
            Assert.Equal("70%", fog.TextMesh.text);
            Graphics.Resolution = 1;
            Graphics.Set(Graphics.Setting.FULLSCREEN, 1f);
            // Apply uses the chosen resolution index and the fullscreen toggle at once.
            Click("Apply");
            Assert.Equal(1280, Screen.width);
            Assert.True(Screen.fullScreen);

            Open("Controls");
            ControlKeySelectButton sprint = Find<ControlKeySelectButton>("Sprint");
            Assert.Equal("Left Shift", sprint.Label.text);
            // A click makes the button wait for a key. Space then becomes the Sprint binding, both
            // on the label and in Controls.
            Click("Sprint");
            Assert.Equal("*press key*", sprint.Label.text);
            Press(KeyCode.Space);
            Assert.Equal("Space", sprint.Label.text);
            Assert.Equal((int)KeyCode.Space, Controls.Instance.Get(Controls.Setting.Sprint));
            // The two control sliders are moved directly and read after one step. The checks below
            // expect 0.8 and 0.2 to come back after the restart.
            Find<ControlsSlider>("MouseIntensity").Slider.transform.localPosition = new Vector3(2f, 0f, 0f);
            Find<ControlsSlider>("CameraDynamics").Slider.transform.localPosition = new Vector3(0.5f, 0f, 0f);
            Engine.Step();
            Assert.Equal("80%", Find<ControlsSlider>("MouseIntensity").TextMesh.text);
            Assert.Equal("35%", Find<ControlsSlider>("CameraDynamics").TextMesh.text);

            Audiomanager.MusicVolume = 0.3f;
            Audiomanager.SoundVolume = 0.6f;
            Engine.Run(30);
            // Single requires exactly one music source that is both playing and enabled.
            AudioSource music = Audiomanager.Instance.Music.GetComponents<AudioSource>().Single(s => s.isPlaying && s.enabled);
            Assert.Equal(0.15f, music.volume, 4);
            QuitAndStart();

            Menu();
            Open("Settings", "Video", "Controls");
            // After QuitAndStart every value set above is read back, including the fog knob's
            // position, rebuilt from the saved distance.
            Assert.Equal(0.4f, Graphics.FogDistance, 4);
            Assert.Equal(1f, Object.FindObjectOfType<FogDistanceSlider>().Slider.transform.localPosition.x, 4);
            Assert.Equal("Space", Find<ControlKeySelectButton>("Sprint").Label.text);
            Assert.Equal(0.8f, Controls.Instance.MouseIntensity, 4);
            Assert.Equal(0.2f, Controls.Instance.CameraDynamics, 4);
            Assert.Equal(0.3f, Audiomanager.MusicVolume, 4);
            Assert.Equal(0.6f, Audiomanager.SoundVolume, 4);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void DialoguesOpenShowWhatTheyAreGivenAndClose()
        {
            Menu();
            Click("Multiplayer");
            Click("Server list");
            // The server list first shows a single connecting dialogue, and the list replaces it
            // within 30 frames.
            Assert.Equal("Connecting to Facilitator...", Assert.Single(Object.FindObjectsOfType<Dialogue>()).label.text);
            Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<ServerList>() != null, 30));
            Engine.Step();
            Assert.Single(Object.FindObjectsOfType<Dialogue>());
            // Connected now: the creator shows at once, in place of the list.
            Click("Create server");
            Engine.Step();
            Assert.NotNull(Assert.Single(Object.FindObjectsOfType<Dialogue>()).GetComponentInChildren<MapChangeButton>());

            // Saving the server settings closes the dialogue and writes the name into
            // Settings/ServerSettings.json, relative to the working folder.
            Dialogue.ShowServerSettings();
            Engine.Step();
            ServerSettings.Instance[ServerSettings.S.ServerName] = "Reef";
            Click("Save");
            Engine.Step();
            Assert.Empty(Object.FindObjectsOfType<Dialogue>());
            Assert.Contains("\"Reef\"", File.ReadAllText("Settings/ServerSettings.json"));

            string typed = null;
            InputDialogue input = InputDialogue.Popup("Your name", text => typed = text);
            Engine.Step();
            // SimulateTyping only takes text when the field is focused on an active object, so the
            // step after Popup must have focused it. Return then passes the text to the callback
            // and closes the dialogue.
            Assert.True(input.input.SimulateTyping("Bob"));
            Press(KeyCode.Return);
            Assert.Equal("Bob", typed);
            Assert.Empty(Object.FindObjectsOfType<Dialogue>());

            bool closed = false;
            // OnClose is set after ShowOk returns, and it must still run when Ok is clicked.
            Dialogue.ShowOk("Saved").OnClose = () => closed = true;
            Engine.Step();
            Click("Ok");
            Engine.Step();
            Assert.True(closed);

            // One notice at a time, each gone after its time.
            NotifyDialogue.ShowNotify("First");
            NotifyDialogue.ShowNotify("Second");
            Engine.Step();
            Assert.Equal("Second", Assert.Single(Object.FindObjectsOfType<Dialogue>()).label.text);
            // Ninety-five frames are enough for the remaining notice to expire.
            Engine.Run(95);
            Assert.Empty(Object.FindObjectsOfType<Dialogue>());

            SteamStatsAndAchievements.Achieve(SteamStatsAndAchievements.Achievement.ACH_MOSA);
            Engine.Step();
            ArchievementDialogue achievement = Object.FindObjectOfType<ArchievementDialogue>();
            // The achievement dialogue shows the title and its private description field. After a
            // Space press it is gone within 61 frames.
            Assert.Equal("Cretaceous reptile", achievement.label.text);
            Assert.Equal("Defeat the Prognathodon!", ((tk2dTextMesh)Menus.Field(achievement, "description").GetValue(achievement)).text);
            Press(KeyCode.Space);
            Engine.Run(61);
            Assert.Empty(Object.FindObjectsOfType<Dialogue>());

            Dialogue.ShowWait("Wait");
            Dialogue.ShowOk("Ok");
            // CloseAll removes a wait dialogue and an Ok dialogue together.
            Dialogue.CloseAll();
            Engine.Step();
            Assert.Empty(Object.FindObjectsOfType<Dialogue>());

            Click("Exit");
            // Exit asks the engine to quit rather than loading a scene.
            Assert.True(Engine.QuitRequested);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void InGameMenuResumesSpectatesAndGoesBackToTheMenu()
        {
            Maps.Map();
            Engine.Step();
            GameObject menu = PlaytimeMenu.Instance.Menu;
            // A new map opens with the in-game menu showing.
            Assert.True(menu.activeSelf);
            Click("Spectate");
            // Spectate starts the playtime state, hides the menu and puts a SpectateController on
            // the main camera.
            Assert.True(SpectateButton.IsSpectating && PlaytimeMenu.STATE && !menu.activeSelf);
            Assert.NotNull(Camera.main.GetComponent<SpectateController>());
            Press(KeyCode.Tab);
            Assert.True(menu.activeSelf);
            Click("Resume");
            Assert.False(menu.activeSelf);
            // Tab shows the menu again before its next item is clicked.
            Press(KeyCode.Tab);

            Click("Back to menu");
            Engine.Step();
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            // Back to menu loads MainMenu, removes the in-game camera and gives the UI camera its
            // AudioListener back.
            Assert.False(InGameCamera.Exists);
            Assert.NotNull(UICamera.Instance.GetComponent<AudioListener>());

            Restart();
            Maps.Map();
            Engine.Step();
            // Time is frozen before Main menu is clicked, and the click must restore a time scale
            // of 1 and reach MainMenu within 10 frames.
            Time.timeScale = 0f;
            Click("Main menu");
            Assert.Equal(1f, Time.timeScale);
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 10));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void JsonSettingsFilesKeepTheirValuesAndFillInWhatIsMissing()
        {
            // No file yet: the defaults, written to a new file when the object goes.
            Assert.Equal("Player's server", ServerSettings.Instance[ServerSettings.S.ServerName]);
            Assert.Equal(0.5f, ServerSettings.Instance[ServerSettings.F.MaxPlayers]);
            ServerSettings.Instance[ServerSettings.F.MaxPlayers] = 0.25f;
            Restart();
            // The changed value survives the Restart because the file is written when the settings
            // object goes.
            Assert.Equal(0.25f, ServerSettings.Instance[ServerSettings.F.MaxPlayers]);

            // A file without some keys gives each its kind's default; keys of no setting are dropped.
            Restart();
            // The file has a known key and a key no setting uses.
            File.WriteAllText("Settings/ServerSettings.json", "{\"Map\":\"River map\",\"Retired\":3}");
            Assert.Equal("River map", ServerSettings.Instance[ServerSettings.S.Map]);
            // Missing keys read as empty, 0 and false, not the defaults used when no file exists
            // (for example "Player's server").
            Assert.Equal(string.Empty, ServerSettings.Instance[ServerSettings.S.ServerName]);
            Assert.Equal(0f, ServerSettings.Instance[ServerSettings.F.ExperienceRate]);
            Assert.False(ServerSettings.Instance[ServerSettings.B.PowerHosting]);
            Restart();
            // The next write drops Retired and adds ExperienceRate.
            Assert.DoesNotContain("Retired", File.ReadAllText("Settings/ServerSettings.json"));
            Assert.Contains("\"ExperienceRate\"", File.ReadAllText("Settings/ServerSettings.json"));
        }

        [Fact]
        public void LauncherPatchesTheSettingsAndGraphicsKeepsItsRules()
        {
            NewProcess();
            // StartFirstScene after NewProcess stands for the launcher's first run. The asserts
            // list the values it sets: quality 3 with shader LOD 300, bloom on, occlusion and
            // global illumination off, LOD distance 0.5, sound 0.7, Deathmatch on Normal.
            Setup.StartFirstScene();
            Engine.Step();
            Assert.Equal(3, Graphics.Quality);
            Assert.Equal(300, Shader.globalMaximumLOD);
            Assert.Equal(3, QualitySettings.GetQualityLevel());
            Assert.Equal(1f, Graphics.Get(Graphics.Setting.BLOOM));
            Assert.Equal(0f, Graphics.Get(Graphics.Setting.OCCULUSION));
            Assert.Equal(0f, Graphics.Get(Graphics.Setting.GLOBAL_ILLUMINATION));
            Assert.Equal(0.5f, Graphics.LODDistance);
            Assert.Equal(0.7f, Audiomanager.SoundVolume);
            Assert.Equal(Gameplay.Mode.Deathmatch, Gameplay.Instance.GameMode);
            Assert.Equal(Gameplay.Difficult.Normal, Gameplay.Instance.Difficulty);

            // Ragdolls take a finer physics step; distances are kept within 0..1; SaveSettings
            // writes the toggles; an unknown resolution is the first.
            Graphics.Set(Graphics.Setting.RAGDOLLS, 1f);
            // Ragdolls on means 0.02 s steps (50 a second); off means 0.05 s.
            Assert.Equal(0.02f, Time.fixedDeltaTime);
            Graphics.Set(Graphics.Setting.RAGDOLLS, 0f);
            Assert.Equal(0.05f, Time.fixedDeltaTime);
            Graphics.FogDistance = 1.5f;
            // A fog distance of 1.5 is clamped to 1, and a resolution index outside the list falls
            // back to 0.
            Assert.Equal(1f, Graphics.FogDistance);
            Graphics.Resolution = 5;
            Assert.Equal(0, Graphics.Resolution);
            Graphics.Set(Graphics.Setting.DEPTH_BLUR, 1f);
            Graphics.SaveSettings();
            QuitAndStart();
            // DEPTH_BLUR, written by SaveSettings, survives the restart. Ragdolls were left off,
            // so the step is 0.05 s again.
            Assert.Equal(1f, Graphics.Get(Graphics.Setting.DEPTH_BLUR));
            Assert.Equal(0.05f, Time.fixedDeltaTime);

            // The FPS label shows while its setting is on; effects spawn by name.
            Maps.Map();
            Engine.Step();
            Assert.Equal(0.7f, Audiomanager.SoundVolume);
            FPSLabel fps = UICamera.Instance.GetComponentInChildren<FPSLabel>(true);
            // The FPS label is hidden until DISPLAY_FPS is set. After 62 frames it reads 60.
            Assert.False(fps.gameObject.activeSelf);
            Graphics.Set(Graphics.Setting.DISPLAY_FPS, 1f);
            Assert.True(fps.gameObject.activeSelf);
            Engine.Run(62);
            Assert.Equal("FPS: 60", fps.GetComponent<tk2dTextMesh>().text);
            Assert.Equal(new Vector3(1f, 2f, 3f), GFX.Instance.Spawn1("Inkoust", new Vector3(1f, 2f, 3f), Vector3.zero).transform.position);
            // GFX spawns an effect by name at the given position. A name it does not know throws
            // KeyNotFoundException.
            Assert.Throws<KeyNotFoundException>(() => GFX.Instance.Spawn1("Fireworks", Vector3.zero, Vector3.zero));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void OneControlKeyButtonWaitsAtATimeAndASecondClickCancels()
        {
            Menu();
            Open("Settings", "Controls");
            ControlKeySelectButton forward = Find<ControlKeySelectButton>("Forward"), menu = Find<ControlKeySelectButton>("Menu");
            Click("Forward");
            // Clicking Menu while Forward waits cancels Forward's wait, so Forward shows W again.
            Click("Menu");
            Assert.Equal("W", forward.Label.text);
            Assert.Equal("*press key*", menu.Label.text);
            // A second click on the waiting button cancels it. The following Space is not bound,
            // and Menu keeps Tab.
            Click("Menu");
            Assert.Equal("Tab", menu.Label.text);
            Press(KeyCode.Space);
            Assert.Equal((int)KeyCode.Tab, Controls.Instance.Get(Controls.Setting.Menu));

            Click("Menu");
            Engine.Step();
            // A mouse button can also be bound, and no other binding changes.
            Press(KeyCode.Mouse2);
            Assert.Equal("Middle Mouse Button", menu.Label.text);
            Assert.Equal((int)KeyCode.W, Controls.Instance.Get(Controls.Setting.Forward));
            Assert.Equal((int)KeyCode.Mouse2, Controls.Instance.Get(Controls.Setting.Menu));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void MapChoiceLocksBeforeTheTutorialNamesHalloweenMapsAndKeepsTheServerMap()
        {
            Engine.Load(() => Menus.MainMenu(false));
            // The flag is set before the first Step, so the lock applies when the map selects run.
            Find<SinglePlayerMapSelect>("Great map").CannotBeStartedWithoutTut = true;
            // Opened in Halloween, the default map is its seasonal scene and shows selected.
            Find<SinglePlayerMapSelect>("River map").IsDefault = true;
            // Halloween is set before the first Step, so the default map's scene name gets the
            // -halloween suffix.
            Gameplay.Instance.GameMode = Gameplay.Mode.Halloween;
            Engine.Step();
            Assert.Equal("River map-halloween", NewGameClick.SinglePlayerScenename);
            Assert.True(Find<SinglePlayerMapSelect>("River map").Selected.gameObject.activeSelf);
            Assert.True(Find<SinglePlayerMapSelect>("Great map").Lock.activeSelf);
            // A locked map refuses the click.
            Assert.False(Find<tk2dUIItem>("Great map").SimulateClick());
            Assert.False(Find<SinglePlayerMapSelect>("Alpha map").Lock.activeSelf);

            Gameplay.Instance.GameMode = Gameplay.Mode.Halloween;
            Click("Alpha map");
            Engine.Step();
            Assert.Equal("Alpha map-halloween", NewGameClick.SinglePlayerScenename);
            Assert.True(Find<SinglePlayerMapSelect>("Alpha map").Selected.gameObject.activeSelf);

            // Each click on the server's map takes the next, wrapping; the choice is kept.
            Dialogue.ShowCreateDialogue();
            Engine.Step();
            // The first click moves the saved map from Alpha to Beta. Names.Length more clicks go
            // once round the list and come back to Beta.
            Click("Map");
            Assert.Equal("Beta map", ServerSettings.Instance[ServerSettings.S.Map]);
            for (int i = 0; i < Maps.Names.Length; i++)
                Click("Map");
            Assert.Equal("Beta map", Find<tk2dTextMesh>("Map").text);

            Restart();
            // With the tutorial marked at step 4, the map is no longer locked, and the saved
            // server map is still Beta.
            PlayerPrefs.SetInt("Tutorial/Step", 4);
            Engine.Load(() => Menus.MainMenu(false));
            Find<SinglePlayerMapSelect>("Great map").CannotBeStartedWithoutTut = true;
            Dialogue.ShowCreateDialogue();
            Engine.Step();
            Assert.False(Find<SinglePlayerMapSelect>("Great map").Lock.activeSelf);
            Assert.Equal("Beta map", Find<tk2dTextMesh>("Map").text);

            // An unknown saved map falls back to the first.
            Dialogue.CloseAll();
            ServerSettings.Instance[ServerSettings.S.Map] = "Atlantis";
            Dialogue.ShowCreateDialogue();
            Engine.Step();
            // An unknown saved map is replaced by the first name, Alpha map.
            Assert.Equal("Alpha map", ServerSettings.Instance[ServerSettings.S.Map]);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void CrabMadnessHoldsToNormalOnItsOwnMaps()
        {
            // The single player scene is set to River map first, so the switch to Alpha map below
            // is visible.
            NewGameClick.SinglePlayerScenename = "River map";
            Menu();
            CrabMadnessRadioButton crab = Object.FindObjectOfType<CrabMadnessRadioButton>();
            // Clicking the mode button sets Normal and Alpha map, and its _on marker grows to full
            // scale.
            Assert.True(crab.GetComponent<tk2dUIItem>().SimulateClick());
            Assert.Equal(Gameplay.Difficult.Normal, Gameplay.Instance.Difficulty);
            Assert.Equal("Alpha map", NewGameClick.SinglePlayerScenename);
            Assert.Equal(Vector3.one, ((GameObject)Menus.Field(crab, "_on").GetValue(crab)).transform.localScale);

            // In its mode, a map it does not allow turns the difficulty back to Easy.
            Gameplay.Instance.GameMode = Gameplay.Mode.Crab_madness;
            Engine.Step();
            Assert.Equal(Gameplay.Difficult.Normal, Gameplay.Instance.Difficulty);
            Click("River map");
            Engine.Step();
            // River map is not allowed in this mode, so picking it drops the difficulty to Easy.
            Assert.Equal(Gameplay.Difficult.Easy, Gameplay.Instance.Difficulty);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void SpawnRefusesLockedCreaturesAndSurvivalPricesInSurvivalPoints()
        {
            // Survival prices count down to 0. The last prefab is free, and the one before it
            // costs 1.
            for (int i = 0; i < Maps.Creatures.Count; i++)
                Maps.Creatures[i].SurivivalCost = Maps.Creatures.Count - 1 - i;
            LivingEntity free = Maps.Creatures.Last(), dear = Maps.Creatures[Maps.Creatures.Count - 2];
            // The free creature is locked by an achievement. Its Cost of 100 is not used in
            // Survival, where the price shows Free.
            free.gameObject.AddComponent<RequiresAchievement>().Achievement = SteamStatsAndAchievements.Achievement.ACH_MOSA;
            free.Cost = 100;
            Gameplay.Instance.GameMode = Gameplay.Mode.Survival;
            PlayerCurrency.SurvivalAmount = 0f;
            Maps.Map();
            Engine.Step();
            FishSelectFilterButton filter = Object.FindObjectOfType<FishSelectFilterButton>();
            Click("Creatures");
            Engine.Step();
            List<FishSelectButton> list = CreatureList(filter);
            Assert.Equal(Enumerable.Reverse(Maps.Creatures), list.Select(b => b.ThisLivingEntity));

            // Free in survival points, but locked until the achievement.
            Assert.Equal("Free", filter.Price.text);
            Assert.True(filter.LockedAnchor.activeSelf);
            Spawn(filter);
            Assert.Null(FishSelectButton.CurrentlySelectedLivingEntity);
            // After the refused spawn, a sound effect with the Click_Play clip is present.
            Assert.Contains(Object.FindObjectsOfType<AudioSoundEffect>(), e => e.clip.name == "Click_Play");
            Engine.Step();
            SteamStatsAndAchievements.Achieve(SteamStatsAndAchievements.Achievement.ACH_MOSA);
            Spawn(filter);
            Assert.Same(free, FishSelectButton.CurrentlySelectedLivingEntity);

            // The selection is cleared and the playtime menu turned off, so the next spawn is
            // judged from the select again.
            FishSelectButton.CurrentlySelectedLivingEntity = null;
            PlaytimeMenu.Instance.Turn(false);
            // Row 1 of the reversed list is the creature that costs 1.
            Assert.True(list[1].GetComponent<tk2dUIItem>().SimulateClick());
            Spawn(filter);
            // With 0 points it is refused, and with 1 point it is selected.
            Assert.Null(FishSelectButton.CurrentlySelectedLivingEntity);
            PlayerCurrency.SurvivalAmount = 1f;
            Spawn(filter);
            Assert.Same(dear, FishSelectButton.CurrentlySelectedLivingEntity);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ModeAndMapRequirementsDecideWhatShowsWhatStaysAndWhatIsPlayable()
        {
            // Goldfish and Zombie are excluded. The chosen creature is playable in Deathmatch but
            // not in Golden_rush.
            LivingEntity creature = Maps.Creatures.First(c => !(c is Assets.Code.GameLogic.Things.SpecialFishes.Goldfish) && !(c is Zombie));
            Gameplay.Instance.GameMode = Gameplay.Mode.Deathmatch;
            Assert.True(creature.IsPlayable);
            Gameplay.Instance.GameMode = Gameplay.Mode.Golden_rush;
            Assert.False(creature.IsPlayable);
            // With RequiresGameMode set to Sandbox, the creature is playable in Sandbox and not in
            // Deathmatch.
            RequiresGameMode mode = creature.gameObject.AddComponent<RequiresGameMode>();
            mode.Mode = Gameplay.Mode.Sandbox;
            Gameplay.Instance.GameMode = Gameplay.Mode.Deathmatch;
            Assert.False(creature.IsPlayable);
            Gameplay.Instance.GameMode = Gameplay.Mode.Sandbox;
            Assert.True(creature.IsPlayable);
            // The map is the active scene, by name.
            SceneManager.LoadScene("Empty");
            Engine.Step();
            RequiresMap map = creature.gameObject.AddComponent<RequiresMap>();
            // A RequiresMap whose MapName is not the active scene's name makes the creature
            // unplayable.
            Assert.False(creature.IsPlayable);
            map.MapName = "Empty";
            Assert.True(creature.IsPlayable);
            // Both components are removed from the shared prefab, so later tests see the creature
            // unchanged.
            Object.DestroyImmediate(mode, true);
            Object.DestroyImmediate(map, true);

            // A mode-only thing of another mode leaves the map; Sandbox ones stay.
            Gameplay.Instance.GameMode = Gameplay.Mode.Deathmatch;
            Maps.Map();
            ModeOnly survival = null, sandbox = null;
            Engine.Load(() =>
            {
                (survival = new GameObject("Survival thing").AddComponent<ModeOnly>()).Mode = Gameplay.Mode.Survival;
                (sandbox = new GameObject("Sandbox thing").AddComponent<ModeOnly>()).Mode = Gameplay.Mode.Sandbox;
            });
            Engine.Step();
            // UnityEngine.Object's == null is true for a destroyed object, so this checks that the
            // Survival thing is gone and the Sandbox thing remains.
            Assert.True(survival == null && sandbox != null);

            // Mode-only UI shows its root in its mode, or in every mode for ALL.
            Engine.Load(() => Menus.MainMenu(false));
            ModeOnlyUI ui = Object.FindObjectOfType<ModeOnlyUI>();
            Engine.Step();
            // A new ModeOnlyUI shows its first child in the current mode.
            Assert.True(ui.transform.GetChild(0).gameObject.activeSelf);
            ui.Mode = Gameplay.Mode.Survival;
            Engine.Step();
            Assert.False(ui.transform.GetChild(0).gameObject.activeSelf);
            Gameplay.Instance.GameMode = Gameplay.Mode.Survival;
            Engine.Step();
            Assert.True(ui.transform.GetChild(0).gameObject.activeSelf);

            // The spawn toggles of the creature select show and flip the host's working rules.
            Gameplay.Instance.GameMode = Gameplay.Mode.Deathmatch;
            FishSelectFilterButton filter = Object.FindObjectOfType<FishSelectFilterButton>();
            Click("Creatures");
            LivingEntity shown = CreatureList(filter)[filter.Selected].ThisLivingEntity;
            ServerSettingsMessage.FishSetting rules = new ServerSettingsMessage.FishSetting { AllowPlayerSpawn = true };
            // A rule for the shown creature is stored in the host's working settings, keyed by the
            // prefab's name.
            CustomNetworkManager.Instance.ChangedServerSettings.FishSpawnsEnabled[shown.name] = rules;
            // Creatures is clicked again after the rule is stored, and the toggles then show it.
            Click("Creatures");
            AllowedToSpawnToggleButton bots = Find<AllowedToSpawnToggleButton>("AllowBotSpawn"), players = Find<AllowedToSpawnToggleButton>("AllowPlayerSpawn");
            Assert.Equal("toggle_on", players.GetComponent<tk2dSprite>().CurrentSprite.name);
            Assert.Equal("toggle_off", bots.GetComponent<tk2dSprite>().CurrentSprite.name);
            Assert.True(bots.GetComponent<tk2dUIItem>().SimulateClick());
            // Clicking the bot toggle writes into the same rule object and switches its sprite on.
            Assert.True(rules.AllowBotSpawn);
            Assert.Equal("toggle_on", bots.GetComponent<tk2dSprite>().CurrentSprite.name);
            Assert.Empty(Engine.Errors);
        }
    }
}
