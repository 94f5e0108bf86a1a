using System;
using System.Linq;
using System.Reflection;
using Assets.Code.GameLogic.Audio;
using Assets.Code.GameLogic.Things.Actions;
using Assets.Code.GameLogic.UI;
using Assets.Code.GameLogic.UI.Dialogues;
using Assets.Code.GameLogic.UI.Dialogues.ServerSelect;
using Assets.Code.GameLogic.UI.Extensions;
using Assets.Code.GameLogic.UI.Server;
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.UI;
using Assets.Code.UI.Settings;
using UnityEngine;
using UnityEngine.SceneManagement;
using Button = Assets.Code.UI.Button;
using Object = UnityEngine.Object;

namespace Example
{
    /// <summary>The menu scenes and the UI prefabs.</summary>
    public static partial class Menus
    {
        public static void Register()
        {
            SceneManager.Register("LoadingGame", () => Setup.Fill(new GameObject("LoadingScreen").AddComponent<LoadingScreen>()));
            SceneManager.Register("MainMenu", () => MainMenu(true));
            SceneManager.Register("Empty", () => { });

            DialoguePrefab<Dialogue>("WaitDialogue");
            DialoguePrefab<Dialogue>("FatalDialogue");
            DialoguePrefab<Dialogue>("OkDialogue", d => Click<Transform>(d, "Ok", "Close", d.gameObject));
            DialoguePrefab<Dialogue>("ServerlistDialogue", d =>
            {
                // The hidden row that the list clones for each server, and the button that joins the picked one.
                ServerList list = Setup.Part<ServerList>(d, "ServerList");
                list.Template = Click<ServerSelectItem>(list, "Row");
                list.Template.gameObject.SetActive(false);
                Click<Transform>(d, "Join", "Join", list.gameObject);
            });
            DialoguePrefab<Dialogue>("ServerCreateDialogue", d =>
            {
                // The maps a server can run, in the order a click cycles through them.
                MapChangeButton map = Click<MapChangeButton>(d, "Map");
                map.SceneNames = map.SceneNamesVisual = Maps.Names;
                Click<MiscButton>(d, "Create", "StartNewServerUnity");
            });
            DialoguePrefab<Dialogue>("ServerSettingDialogue", d =>
            {
                Click<MiscButton>(d, "Save", "SaveServerSettings");
                // The creature row that the dialogue copies for each creature.
                ServerSettingsCreatureListItem row = FillWith(Setup.Part<ServerSettingsCreatureListItem>(d, "Row"), typeof(AllowedToSpawnToggleButton));
                foreach (AllowedToSpawnToggleButton toggle in new[] { row.AllowPlayers, row.AllowBots })
                {
                    toggle.gameObject.AddComponent<tk2dSprite>();
                    toggle.gameObject.AddComponent<tk2dUIItem>();
                }
                row.AllowBots.Bots = true;
                row.gameObject.SetActive(false);
            });
            DialoguePrefab<NotifyDialogue>("NotifyDialogue");
            DialoguePrefab<InputDialogue>("InputDialogue", d => d.input.inputLabel = (tk2dTextMesh)Field(d, "inputLabel").GetValue(d));
            DialoguePrefab<ArchievementDialogue>("ArchievementDialogue", d => d.gameObject.AddComponent<Animation>());
            DialoguePrefab<TutorialDialogue>("TutorialDialogue");

            Setup.Prefab("#Steammanager", () => new GameObject("#Steammanager").AddComponent<SteamStatsAndAchievements>().gameObject);
            Setup.Prefab("#UICamera", UICameraPrefab);
            Setup.Prefab("Chat/Bubble", () => Setup.Fill(new GameObject("Bubble").AddComponent<Bubble>()).gameObject);
        }

        /// <summary>
        /// The main menu scene. Without OnlineState it is the menu behind the licence check, where
        /// tests of menu jobs begin.
        /// </summary>
        public static void MainMenu(bool withOnlineState)
        {
            Setup.Fill(new GameObject("MainMenu").AddComponent<MainMenu>());
            if (withOnlineState)
                new GameObject("OnlineState").AddComponent<OnlineState>();
            // The first scene's managers outlive it; a menu loaded without that scene (a test) makes them.
            if (!Controls.Exists)
                new GameObject("#Controls").AddComponent<Controls>();
            if (CustomNetworkManager.Instance == null)
                Setup.NetworkManager();
            if (!Audiomanager.Exists)
                Audiomanager.Create();

            // The content shown while no column panel is open: a tab each for single- and multiplayer.
            DefaultContent content = Setup.Fill(new GameObject("DefaultContent").AddComponent<DefaultContent>());
            Click<Tab>(content, "Singleplayer").Child = content.SinglePlayer;
            Click<Tab>(content, "Multiplayer").Child = content.MultiPlayer;
            Transform single = content.SinglePlayer.transform;
            foreach (string map in new[] { "Alpha map", "Beta map", "Great map", "River map" })
                Click<SinglePlayerMapSelect>(single, map).SceneName = map;
            DifficultyRadioGroup difficulty = Setup.Part<DifficultyRadioGroup>(single, "Difficulty");
            foreach (string name in Enum.GetNames(typeof(Gameplay.Difficult)))
                Click<RadioButton>(difficulty, name);
            // Crab madness needs Normal, so its button stands for Normal; Easy is the way back.
            Click<CrabMadnessRadioButton>(difficulty, "Normal").AlternativeButton = difficulty.transform.Find("Easy").GetComponent<RadioButton>();
            Click<NewGameClick>(single, "New game", "StartGame");
            Click<NewGameClick>(single, "Tutorial", "StartGame").StartTutorial = true;
            Setup.Part<Transform>(Setup.Part<ModeOnlyUI>(single, "Mode only"), "Root");
            Click<MiscButton>(content.MultiPlayer.transform, "Server list", "OpenOnlineServerList");
            Click<MiscButton>(content.MultiPlayer.transform, "Create server", "OpenServerCreator");

            // The left column: Settings opens its middle column, whose buttons open the right one.
            GameObject column = new GameObject("Menu");
            Button settings = MenuButton(column.transform, "Settings", Button.Position.Left, true);
            Transform video = MenuButton(settings.NextAnchor, "Video", Button.Position.Middle, true).NextAnchor.transform;
            Click<ApplyVideoSettingsButton>(video, "Apply", "ApplyVideoSettings");
            Part<FogDistanceSlider>(video, "Fog distance");
            Transform controls = MenuButton(settings.NextAnchor, "Controls", Button.Position.Middle, true).NextAnchor.transform;
            foreach (Controls.Setting s in Enum.GetValues(typeof(Controls.Setting)))
            {
                ControlKeySelectButton key = Click<ControlKeySelectButton>(controls, s.ToString());
                Field(key, "_setting").SetValue(key, s);
            }
            foreach (ControlsSlider.Setting s in Enum.GetValues(typeof(ControlsSlider.Setting)))
                Part<ControlsSlider>(controls, s.ToString()).setting = s;
            Click<DifficultyButton>(MenuButton(settings.NextAnchor, "Gameplay", Button.Position.Middle, true).NextAnchor, "Difficulty");
            Click<MiscButton>(MenuButton(column.transform, "Exit", Button.Position.Left, false), null, "ExitToDesktop");

            MainMenuImage image = new GameObject("MainMenuImage").AddComponent<MainMenuImage>();
            image.gameObject.AddComponent<tk2dCameraAnchor>();
            Setup.Part<SpriteRenderer>(image, "Image");
            new GameObject("EarlyAccessNote").AddComponent<EarlyAccessNote>();
            Click<LinkButton>(new GameObject("EarlyAccessPopup").AddComponent<EarlyAccessPopup>(), "Link", "OnClick");
            new GameObject("PlayersIngame").AddComponent<PlayersIngame>().gameObject.AddComponent<tk2dTextMesh>();
        }

        /// <summary>A child part of type T with its own parts (Setup.Fill).</summary>
        public static T Part<T>(Component parent, string name) where T : Component
        {
            return Setup.Fill(Setup.Part<T>(parent, name));
        }

        /// <summary>
        /// A clickable part (tk2dUIItem with a label) holding T; a message names the handler that a
        /// click sends to the target (the part itself unless given). With a null name the parent
        /// itself is the part.
        /// </summary>
        public static T Click<T>(Component parent, string name, string message = null, GameObject target = null) where T : Component
        {
            T part = name != null ? Part<T>(parent, name) : parent.GetComponent<T>() ?? parent.gameObject.AddComponent<T>();
            if (part.GetComponent<tk2dTextMesh>() == null)
                part.gameObject.AddComponent<tk2dTextMesh>().text = name;
            tk2dUIItem item = part.GetComponent<tk2dUIItem>() ?? part.gameObject.AddComponent<tk2dUIItem>();
            if (message != null)
            {
                item.sendMessageTarget = target ?? part.gameObject;
                item.SendMessageOnClickMethodName = message;
            }
            return part;
        }

        /// <summary>A column button of the menu, with the panel it opens in the next column.</summary>
        private static Button MenuButton(Component parent, string name, Button.Position pos, bool panel)
        {
            Button button = Setup.Part<Button>(parent, name);
            button.GetComponent<tk2dTextMesh>().text = name;
            button.Pos = pos;
            if (panel)
                button.NextAnchor = Setup.Part<tk2dCameraAnchor>(button, "Panel");
            return button;
        }

        /// <summary>A field of the object's class, public or not, as a scene file sets it.</summary>
        public static FieldInfo Field(object target, string name)
        {
            return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        }

        /// <summary>
        /// Gives each empty field of the given project part types a child part named after it, then
        /// fills the engine parts (Setup.Fill).
        /// </summary>
        public static T FillWith<T>(T component, params Type[] types) where T : Component
        {
            foreach (FieldInfo f in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (types.Contains(f.FieldType) && f.GetValue(component) as Object == null)
                    f.SetValue(component, Setup.Part(component.gameObject, f.Name, f.FieldType));
            return Setup.Fill(component);
        }

        /// <summary>A dialogue prefab under UI/Dialogues/: T with its label and the given parts.</summary>
        private static void DialoguePrefab<T>(string name, Action<T> parts = null) where T : Dialogue
        {
            Setup.Prefab("UI/Dialogues/" + name, () =>
            {
                T dialogue = Setup.Fill(new GameObject(name).AddComponent<T>());
                parts?.Invoke(dialogue);
                return dialogue.gameObject;
            });
        }
    }
}
