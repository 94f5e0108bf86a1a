/*
 * Leaves a game for the main menu. Click disconnects a client, shuts down a host's server, loads
 * MainMenu, removes the in-game camera and puts an AudioListener on the UI camera.
 */
using Assets.Code.GameLogic;
using Assets.Code.GameLogic.UI;
using Assets.Code.UI;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;


public class BackToMenu : MonoBehaviour
{ private void Click()
    {
        if (CustomNetworkManager.IsClient)
            CustomNetworkManager.Instance.LocalClientToServerConnection.Disconnect();
        if (CustomNetworkManager.IsServer)
        {
            ClientScene.DestroyAllClientObjects();
            NetworkServer.Shutdown();
        }
        SceneManager.LoadScene("MainMenu");
        Destroy(InGameCamera.Instance.gameObject);
        UICamera.Instance.gameObject.AddComponent<AudioListener>();
    }
}
