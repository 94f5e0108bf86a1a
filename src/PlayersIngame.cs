/*
 * Shows Steam's count of current players in this object's text mesh and refreshes it about once a
 * second. The call result is created on enable only if Steam is initialized; without it, Update
 * never queries. Each query's handle is set on that same CallResult, whose callback writes either
 * the count or "Error".
 */
using Steamworks;
using UnityEngine;
using UnityEngine.Networking;

public class PlayersIngame : MonoBehaviour
{
    private CallResult<NumberOfCurrentPlayers_t> m_NumberOfCurrentPlayers;

    private void OnEnable()
    {
        if (SteamManager.Initialized)
        {
            m_NumberOfCurrentPlayers = CallResult<NumberOfCurrentPlayers_t>.Create(OnNumberOfCurrentPlayers);
        }
    }

    private float _updateTime;

    private void Update()
    {
        _updateTime += Time.deltaTime;
        if (_updateTime > 1f && m_NumberOfCurrentPlayers != null)
        {
            // Resetting to 0 instead of subtracting 1 makes each interval run slightly past one
            // second, by up to one frame's time.
            _updateTime = 0;
            SteamAPICall_t handle = SteamUserStats.GetNumberOfCurrentPlayers();
            m_NumberOfCurrentPlayers.Set(handle);
        }
    }

    private void OnNumberOfCurrentPlayers(NumberOfCurrentPlayers_t pCallback, bool bIOFailure)
    {
        // A success flag of 1 means the query worked; any other value, or an IO failure, shows
        // "Error".
        if (pCallback.m_bSuccess != 1 || bIOFailure)
        {
            GetComponent<tk2dTextMesh>().text = "Error";
            return;
        }
        GetComponent<tk2dTextMesh>().text = pCallback.m_cPlayers + " players online";
    }
}
