/*
 * Represents one row in the server list, holding match data, password, IP and display texts.
 * Clicking the row makes it the list's Selected item.
 */
using System.Collections.Generic;
using Assets.Code.UI;
using UnityEngine;
using UnityEngine.Networking.Match;

namespace Assets.Code.GameLogic.UI.Dialogues.ServerSelect
{
    public class ServerSelectItem : MonoBehaviour
    {
        public ServerList List;
        public MatchInfoSnapshot MatchInfo { get; set; }
        public string Password { get; set; }

        public tk2dTextMesh NAME;
        public tk2dTextMesh PLAYERS;
        public tk2dTextMesh MAP;
        public tk2dTextMesh PING;
        public tk2dSlicedSprite Background;

        public string IP;

        public tk2dSprite PasswordSprite;

        private void OnClick()
        {
            List.Selected = this;
        }

        private void Start()
        {
            // The click handler is attached in Start, so clicks are routed to List from the first
            // frame on.
            GetComponent<tk2dUIItem>().OnClick += OnClick;
        }
    }
}
