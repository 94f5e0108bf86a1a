using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking.Match;

namespace Assets.Code.GameLogic.UI.Dialogues.ServerSelect
{
    /// <summary>
    /// The list of servers to join: a row for each match the matchmaker lists; keeps which row is
    /// selected and highlights it, and joins the selected one.
    /// </summary>
    public class ServerList : MonoBehaviour
    {
        private static readonly Color SelectedColor = new Color(0.6f, 0.85f, 1f, 1f);
        private static readonly Color UnselectedColor = Color.white;

        /// <summary>
        /// The hidden row that each listed match's row is cloned from, the first one in its place.
        /// </summary>
        public ServerSelectItem Template;

        /// <summary>
        /// How far below each other the rows are.
        /// </summary>
        public float RowHeight = 0.12f;

        private ServerSelectItem _selected;

        /// <summary>
        /// Setting it moves the highlight from the previous row to the new one.
        /// </summary>
        public ServerSelectItem Selected
        {
            get { return this._selected; }
            set
            {
                if (this._selected != null && this._selected.Background != null)
                    this._selected.Background.color = UnselectedColor;
                this._selected = value;
                if (value != null && value.Background != null)
                    value.Background.color = SelectedColor;
            }
        }

        private void Start()
        {
            CustomNetworkManager.Instance.MatchMaker.ListMatches(0, 20, "", false, 0, 0, OnMatchList);
        }

        /// <summary>
        /// A row per match, read from the name that CustomHost advertises: name#map#mode#. The lock
        /// shows a match with a password, which only the matchmaker holds.
        /// </summary>
        private void OnMatchList(bool success, string extendedInfo, List<MatchInfoSnapshot> matches)
        {
            // The answer may come after the dialogue has closed.
            if (this == null || !success)
                return;
            int i = 0;
            foreach (MatchInfoSnapshot match in matches)
            {
                string[] parts = match.name.Split('#');
                if (parts.Length < 4)
                    continue;
                ServerSelectItem row = Instantiate(this.Template, this.Template.transform.parent);
                row.transform.localPosition = this.Template.transform.localPosition + Vector3.down * this.RowHeight * i++;
                row.List = this;
                row.MatchInfo = match;
                row.NAME.text = parts[0];
                row.MAP.text = parts[1];
                row.PLAYERS.text = match.currentSize + "/" + match.maxSize;
                row.PasswordSprite.gameObject.SetActive(match.isPrivate);
                row.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Joins the selected server and plays its map; where it has a password, that is asked
        /// first and given to the matchmaker, which refuses a wrong one.
        /// </summary>
        private void Join()
        {
            ServerSelectItem row = this.Selected;
            if (row == null)
                return;
            if (!row.MatchInfo.isPrivate)
            {
                JoinMatch(row.MatchInfo);
                return;
            }
            InputDialogue.Popup("Password", typed =>
            {
                CustomNetworkManager.Instance.MatchMaker.JoinMatch(row.MatchInfo.networkId, typed, "", "", 0, 0, (success, extendedInfo, info) =>
                {
                    if (success)
                        JoinMatch(row.MatchInfo);
                    else
                        Dialogue.ShowOk("Wrong password.");
                });
            });
        }

        private static void JoinMatch(MatchInfoSnapshot match)
        {
            CustomNetworkManager.Instance.Map = match.name.Split('#')[1];
            CustomNetworkManager.Instance.StartClientAll(match);
        }
    }
}
