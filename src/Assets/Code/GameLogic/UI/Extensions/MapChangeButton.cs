/*
 * Cycles the server map setting through a fixed list of scene names on each click and shows the
 * matching display label. Start reads the current map setting and falls back to index 0 when the
 * map is not in the list. It then writes the chosen name back, so the setting ends up holding a
 * listed scene.
 */
using Assets.Code.Libaries.Generic;
using UnityEngine;
using ServerSettings = Assets.Code.GameLogic.UI.Server.ServerSettings;
using System;

namespace Assets.Code.GameLogic.UI.Extensions
{
    public class MapChangeButton : MonoBehaviour
    {
        /// <summary>
        /// SceneNamesVisual needs at least as many entries as SceneNames, because the same index
        /// reads both arrays.
        /// </summary>
        public string[] SceneNames = new string[] { "Alpha map"};
        public string[] SceneNamesVisual = new string[] { "Alpha map" };

        void Start()
        {
            GetComponent<tk2dUIItem>().OnClick += Click;
            // Array.IndexOf returns -1 for a map that is not listed, and the check below resets
            // that to 0.
            ptr = Array.IndexOf(SceneNames, ServerSettings.Instance[ServerSettings.S.Map]);
            if (ptr >= SceneNames.Length || ptr < 0)
            {
                ptr = 0;
            }
            GetComponent<tk2dTextMesh>().text = SceneNamesVisual[ptr];
            ServerSettings.Instance[ServerSettings.S.Map] = SceneNames[ptr];
        }

        private int ptr;

        void Click()
        {
            // Wraps around to the start: with two scenes, a click at index 1 goes back to 0.
            ptr++;
            if (ptr >= SceneNames.Length)
            {
                ptr = 0;
            }
            GetComponent<tk2dTextMesh>().text = SceneNamesVisual[ptr];
            ServerSettings.Instance[ServerSettings.S.Map] = SceneNames[ptr];
        }
    }
}
