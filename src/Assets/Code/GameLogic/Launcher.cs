/*
 * Runs once at startup. It picks the scene to load: the main menu, or, when a "-server" argument
 * is present, the configured server map, which it hosts straight away. It hands that scene to
 * LoadingScreen. It then applies one-time settings resets, each guarded by its own PlayerPrefs
 * flag.
 */
namespace Assets.Code.GameLogic
{
    using System;
    using Assets.Code.GameLogic.Audio;
    using Assets.Code.GameLogic.UI.Settings;
    using Assets.Code.UI;
    using Generic;
    using UnityEngine;
    using Controls = Assets.Code.UI.Settings.Controls;
    using Graphics = Assets.Code.GameLogic.UI.Settings.Graphics;
    using UI;
    using UI.Server;

    public class Launcher : MonoBehaviour
    {
        private void Start()
        {
            string sceneName = "MainMenu";
            Action onLoad = null;

            // Any argument starting with "-server" hosts the configured server map and loads it in place
            // of the main menu.
            foreach (string arg in Environment.GetCommandLineArgs())
                if (arg.StartsWith("-server"))
                {
                    sceneName = ServerSettings.Instance[ServerSettings.S.Map];
                    // '#' in the configured name becomes a space, and MaxPlayers is scaled by 32,
                    // so a setting of 0.5 gives 16 players.
                    CustomNetworkManager.Instance.CustomHost(ServerSettings.Instance[ServerSettings.S.ServerName].Replace('#', ' '), (uint)(ServerSettings.Instance[ServerSettings.F.MaxPlayers] * 32f), sceneName, Gameplay.Instance.GameMode, ServerSettings.Instance[ServerSettings.S.Password]);
                    // Run by LoadingScreen after the server scene loads: removes the UI camera's
                    // AudioListener and shows the server settings button.
                    onLoad = () =>
                    {
                        if (UICamera.Instance.GetComponent<AudioListener>() != null)
                            Destroy(UICamera.Instance.GetComponent<AudioListener>());
                        ServerSettingsButton.Instance.gameObject.SetActive(true);
                    };
                }

            // onLoad stays null when no server argument was given.
            LoadingScreen.Load(sceneName, onLoad);

            // GetInt returns 0 for a missing key, so a fresh install runs every block in order,
            // and later blocks override earlier ones: occlusion is set to 1 then 0, and
            // LODDistance to 1 then 0.5.
            if (PlayerPrefs.GetInt("patch-4.11") == 0)
            {
                PlayerPrefs.SetInt("patch-4.11", 1);
                PlayerPrefs.Save();

                Graphics.LODDistance = 1;
                Graphics.Quality = 3;

                Graphics.Set(Graphics.Setting.BLOOM, 1);
                Graphics.Set(Graphics.Setting.OCCULUSION, 1);

                Controls.Instance.Set(Controls.Setting.Action2, KeyCode.E);

                Graphics.SaveSettings();
            }
            if (PlayerPrefs.GetInt("patch-5.0") == 0)
            {
                PlayerPrefs.SetInt("patch-5.0", 1);
                PlayerPrefs.Save();

                Gameplay.Instance.GameMode = Gameplay.Mode.Deathmatch;
                Gameplay.Instance.Difficulty = Gameplay.Difficult.Normal;
            }
            // Turns occlusion and global illumination off, overriding the occlusion value set by
            // the earlier block.
            if (PlayerPrefs.GetInt("patch-6.0") == 0)
            {
                PlayerPrefs.SetInt("patch-6.0", 1);

                Audiomanager.MusicVolume = .5f;
                Audiomanager.SoundVolume = .7f;

                Graphics.Set(Graphics.Setting.OCCULUSION, 0);
                Graphics.Set(Graphics.Setting.GLOBAL_ILLUMINATION, 0);
                Graphics.SaveSettings();
            }
            
            // Sets the volumes to the same values as the block above and lowers LODDistance to
            // 0.5.
            if (PlayerPrefs.GetInt("patch-7.5") == 0)
            {
                PlayerPrefs.SetInt("patch-7.5", 1);

                Audiomanager.MusicVolume = .5f;
                Audiomanager.SoundVolume = .7f;

                Graphics.LODDistance = 0.5f;
                PlayerPrefs.Save();
            }
        }
    }
}
