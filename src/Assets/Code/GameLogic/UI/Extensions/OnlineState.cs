/*
 * On start, requests a Steam auth session ticket for the local user and begins an auth session
 * with that ticket for the user's own Steam ID, logging each result. It then checks the user's
 * license for the app and shows a fatal dialogue when the license is missing or Steam cannot
 * authorize the user. Any existing session for that ID is ended before the new one begins, and the
 * session is ended again after the license check.
 */
using Steamworks;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Code.GameLogic.UI.Extensions
{
    public class OnlineState : MonoBehaviour
    {
        void Start()
        {
            // 512 bytes is the buffer size passed to GetAuthSessionTicket, and pcbTicket receives
            // how many bytes were actually written.
            byte[] Ticket = new byte[512];
            uint pcbTicket;
            HAuthTicket hAuthTicket = SteamUser.GetAuthSessionTicket(Ticket, 512, out pcbTicket);
            Debug.Log(
                "SteamUser.GetAuthSessionTicket(Ticket, 64, out pcbTicket) - " +
                hAuthTicket + " -- " +
                pcbTicket);

            SteamUser.EndAuthSession(SteamUser.GetSteamID());

            // Begins the session only when the handle is valid and the ticket is non-empty, and it
            // passes just the written length.
            if (hAuthTicket != HAuthTicket.Invalid && pcbTicket > 0)
            {
                EBeginAuthSessionResult eBeginAuthSessionResult =
                    SteamUser.BeginAuthSession(Ticket, (int)pcbTicket, SteamUser.GetSteamID());
                Debug.Log(
                    "SteamUser.BeginAuthSession(m_Ticket, " + (int)pcbTicket + ", " + SteamUser.GetSteamID() + ") - " +
                    eBeginAuthSessionResult);
            }
            else
            {
                Debug.Log("Call GetAuthSessionTicket first!");
            }

            EUserHasLicenseForAppResult hasLicense = SteamUser.UserHasLicenseForApp(SteamUser.GetSteamID(), AppId_t.FeedAndGrowFish); ;
            SteamUser.EndAuthSession(SteamUser.GetSteamID());

            // Any other license result, including having a license, falls through without showing
            // a dialogue.
            if (hasLicense == EUserHasLicenseForAppResult.k_EUserHasLicenseResultDoesNotHaveLicense)
            {
                Dialogue.ShowFatal("You don't have rights to play this game");
            }
            if (hasLicense == EUserHasLicenseForAppResult.k_EUserHasLicenseResultNoAuth)
            {
                Dialogue.ShowFatal("Could not authorize you with Steam servers.");
            }
        }
    }
}
