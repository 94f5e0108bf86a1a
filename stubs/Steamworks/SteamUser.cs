// Stand-in for Steamworks.SteamUser (Steamworks.NET): auth tickets, and a licence check that always refuses.
using System;

namespace Steamworks
{
    public enum EUserHasLicenseForAppResult
    {
        k_EUserHasLicenseResultDoesNotHaveLicense = 1,
        k_EUserHasLicenseResultNoAuth = 2,
    }

    public enum EBeginAuthSessionResult
    {
        k_EBeginAuthSessionResultOK = 0,
    }

    public static class SteamUser
    {
        private const int TicketSize = 12;
        private static readonly CSteamID _steamId = new CSteamID(76561197960265729UL);
        private static uint _lastTicket;

        public static CSteamID GetSteamID()
        {
            return _steamId;
        }

        /// <summary>
        /// Returns a fresh handle and writes a 12-byte ticket (the Steam id and the handle); a
        /// buffer too small for it gives <see cref="HAuthTicket.Invalid"/> and no bytes.
        /// </summary>
        public static HAuthTicket GetAuthSessionTicket(byte[] pTicket, int cbMaxTicket, out uint pcbTicket)
        {
            if (pTicket == null || Math.Min(cbMaxTicket, pTicket.Length) < TicketSize)
            {
                pcbTicket = 0;
                return HAuthTicket.Invalid;
            }
            var ticket = new HAuthTicket(++_lastTicket);
            BitConverter.GetBytes(_steamId.m_SteamID).CopyTo(pTicket, 0);
            BitConverter.GetBytes(ticket.m_HAuthTicket).CopyTo(pTicket, 8);
            pcbTicket = TicketSize;
            return ticket;
        }

        public static EBeginAuthSessionResult BeginAuthSession(byte[] pAuthTicket, int cbAuthTicket, CSteamID steamID)
        {
            return EBeginAuthSessionResult.k_EBeginAuthSessionResultOK;
        }

        public static void EndAuthSession(CSteamID steamID)
        {
        }

        /// <summary>
        /// Always refuses: there is no Steam client to grant a licence, and nothing can change that.
        /// </summary>
        public static EUserHasLicenseForAppResult UserHasLicenseForApp(CSteamID steamID, AppId_t appID)
        {
            return EUserHasLicenseForAppResult.k_EUserHasLicenseResultDoesNotHaveLicense;
        }
    }
}
