using Assets.Code.Libaries.Generic;
using NATTraversal;
using Steamworks;
using UnityEngine;

namespace Assets.Code.GameLogic.UI.Server
{
    /// <summary>
    /// The host's server settings, saved to Settings/ServerSettings.json. Its object also carries the
    /// NATHelper that connects to the facilitator for hosting and the server list.
    /// </summary>
    public class ServerSettings : JsonMonoSingleton<ServerSettings, ServerSettings.B, ServerSettings.S, ServerSettings.I, ServerSettings.F>
    {
        public enum B
        {
            /// <summary>
            /// The host does not render its in-game camera, to spare the machine for the server.
            /// </summary>
            PowerHosting
        }

        public enum S
        {
            /// <summary>
            /// Scene name of the map the server runs.
            /// </summary>
            Map,

            ServerName,

            /// <summary>
            /// Empty for an open server.
            /// </summary>
            Password
        }

        /// <summary>
        /// No integer settings yet.
        /// </summary>
        public enum I
        {
        }

        public enum F
        {
            /// <summary>
            /// Fraction of 32 players, so 0.5 allows 16.
            /// </summary>
            MaxPlayers,

            /// <summary>
            /// Multiplier on the experience players gain.
            /// </summary>
            ExperienceRate
        }

        /// <summary>
        /// Replaces the base's OnEnable (the most derived one is called): names the object as the
        /// base does, and adds the NATHelper child here, before any caller can look for it.
        /// </summary>
        private void OnEnable()
        {
            name = "#" + typeof(ServerSettings).Name;
            if (GetComponentInChildren<NATHelper>() == null)
            {
                GameObject natHelper = new GameObject("NATHelper");
                natHelper.transform.parent = transform;
                natHelper.AddComponent<NATHelper>();
            }
        }

        /// <summary>
        /// Only when no settings file exists yet.
        /// </summary>
        protected override void SetDefaults()
        {
            base.SetDefaults();
            this[B.PowerHosting] = false;
            this[S.Map] = "Alpha map";
            this[S.ServerName] = SteamFriends.GetPersonaName() + "'s server";
            this[S.Password] = string.Empty;
            this[F.MaxPlayers] = 0.5f;
            this[F.ExperienceRate] = 1f;
        }
    }
}
