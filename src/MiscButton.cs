/*
 * Holds menu button handlers for online play, server setup, server settings and leaving a game.
 * The server-list and server-creator handlers start a NAT facilitator connection when none exists
 * and show a wait dialogue. They then give IsConnectedToFacilitatorCheck the dialogue to open.
 * That check polls every 0.1 seconds through a coroutine on ServerSettings.Instance until the
 * connection is up, then closes all dialogues and runs the action. The leave handlers disconnect
 * the client and shut down the server when each is active, then quit or load the main menu.
 */
using System;
using System.Collections;
using Assets.Code;
using Assets.Code.GameLogic.UI.Server;
using Assets.Code.Libaries.Generic;
using Assets.Code.Scenarios.Tutorial;
using Assets.Code.UI;
using UnityEngine;
using UnityEngine.Networking;
using GameplaySettings = Assets.Code.GameLogic.UI.Settings.Gameplay;
using PlayerController = Assets.Code.PlayerController;

public class MiscButton : MonoBehaviour
{
    private void OpenOnlineServerList()
    {
        NATTraversal.NATHelper natHelper = ServerSettings.Instance.GetComponentInChildren<NATTraversal.NATHelper>();
        // When a connection already exists, the check below runs the action at once and no wait
        // dialogue appears.
        if (!natHelper.isConnectedToFacilitator)
        {
            natHelper.findNatDevice(null);
            natHelper.StartCoroutine(natHelper.connectToNATFacilitator());
            NetworkTransport.Init();
            Dialogue.ShowWait("Connecting to Facilitator...");
        }
        IsConnectedToFacilitatorCheck(() =>
        {
            Dialogue.ShowServerList();
        });
    }

    private void OpenServerCreator()
    {
        NATTraversal.NATHelper natHelper = ServerSettings.Instance.GetComponentInChildren<NATTraversal.NATHelper>();
        if (!natHelper.isConnectedToFacilitator)
        {
            natHelper.findNatDevice(null);
            natHelper.StartCoroutine(natHelper.connectToNATFacilitator());
            NetworkTransport.Init();
            Dialogue.ShowWait("Connecting to Facilitator...");
        }
        IsConnectedToFacilitatorCheck(() =>
        {
            Dialogue.ShowCreateDialogue();
        });
    }

    /// <summary>
    /// Coroutine helper; when the action is null, the wait simply elapses and nothing runs.
    /// </summary>
    static IEnumerator Delay(Action a, float t)
    {
        yield return new WaitForSeconds(t);
        if (a != null)
        {
            a();
        }
    }

    public static void IsConnectedToFacilitatorCheck(Action after)
    {
        var natHelper = ServerSettings.Instance.GetComponentInChildren<NATTraversal.NATHelper>();
        if (!natHelper.isConnectedToFacilitator)
        {
            // Retries itself through Delay on ServerSettings.Instance, so polling goes on only
            // while that object can run coroutines, with no limit on the number of attempts.
            ServerSettings.Instance.StartCoroutine(Delay(() => { IsConnectedToFacilitatorCheck(after); }, 0.1f));
        }
        else
        {
            // Closing all dialogues removes the callers' wait dialogue before the next dialogue
            // opens.
            Dialogue.CloseAll();
            if (after != null)
            {
                after();
            }
        }
    }

    private void ShowServerSettings()
    {
        Dialogue.ShowServerSettings();
    }

    private void SaveServerSettings()
    {
        ServerSettings.Instance.SaveToFile();
        // Saves to file before notifying the network manager that the settings changed.
        CustomNetworkManager.Instance.OnChangeServerSentings();
        Dialogue.CloseAll();
    }

    private void ExitToDesktop()
    {
        if (CustomNetworkManager.IsClient)
        {
            CustomNetworkManager.Instance.LocalClientToServerConnection.Disconnect();
        }
        if (CustomNetworkManager.IsServer)
        {
            NetworkServer.Shutdown();
        }
        Application.Quit();
    }

    private void OpenMainMenu()
    {
        if (CustomNetworkManager.IsClient)
        {
            CustomNetworkManager.Instance.LocalClientToServerConnection.Disconnect();
        }
        if (CustomNetworkManager.IsServer)
        {
            NetworkServer.Shutdown();
        }
        // Resets timeScale to 1, so the main menu runs at normal speed even if the game had it set
        // to 0.
        Time.timeScale = 1f;
        LoadingScreen.Load("MainMenu", () =>
        {
            if (PlayerController.Instance != null)
            {
                // Runs after the menu loads and destroys the player object if one still exists.
                Destroy(PlayerController.Instance.gameObject);
            }
        });
    }

    void StartNewServerUnity()
    {
        Dialogue.CloseAll();
       
        ServerSettings.Instance.SaveToFile();
        // Any '#' in the server name becomes a space. MaxPlayers is multiplied by 32 and truncated
        // by the uint cast: 0.5 gives 16 players, and 0.3 gives 9.6, which becomes 9.
        CustomNetworkManager.Instance.CustomHost(ServerSettings.Instance[ServerSettings.S.ServerName].Replace('#', ' '), (uint)(ServerSettings.Instance[ServerSettings.F.MaxPlayers]*32f), ServerSettings.Instance[ServerSettings.S.Map], GameplaySettings.Instance.GameMode, ServerSettings.Instance[ServerSettings.S.Password]);

        LoadingScreen.Load(ServerSettings.Instance[ServerSettings.S.Map], () =>
        {
            if (UICamera.Instance.GetComponent<AudioListener>() != null)
            {
                Destroy(UICamera.Instance.GetComponent<AudioListener>());
            }
            // After the map loads, activates the in-game server settings button and opens the
            // settings dialogue.
            ServerSettingsButton.Instance.gameObject.SetActive(true);
            Dialogue.ShowServerSettings();
        });
    }


    /// <summary>
    /// Same steps as StartNewServerUnity except that CustomHost is not called: it only saves the
    /// settings and loads the map.
    /// </summary>
    void StartNewServer()
    {
        Dialogue.CloseAll();

        ServerSettings.Instance.SaveToFile();
        LoadingScreen.Load(ServerSettings.Instance[ServerSettings.S.Map], () =>
        {
            if (UICamera.Instance.GetComponent<AudioListener>() != null)
            {
                Destroy(UICamera.Instance.GetComponent<AudioListener>());
            }
            ServerSettingsButton.Instance.gameObject.SetActive(true);
            Dialogue.ShowServerSettings();
        });
    }
}
