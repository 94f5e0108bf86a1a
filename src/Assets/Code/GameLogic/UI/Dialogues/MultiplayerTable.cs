/*
 * Shows the player table while Tab is held during a network session, and rebuilds its rows
 * whenever a new PlayerTableMessage is assigned to Packet. Refresh clears the old rows and clones
 * the hidden Example row once per player name, filling the texts from the packet's parallel
 * arrays. OnEnable resets scrolling and rebuilds from the current packet.
 */
using System;
using Assets.Code.GameLogic;
using Assets.Code.Generic;
using UnityEngine;

namespace Assets.Code.GameLogic.UI.Dialogues
{
    public class MultiplayerTable : Monosingleton<MultiplayerTable>
    {
        public MultiplayerTableUnit Example;
        public Transform container;

        private float scroll;
        private PlayerTableMessage _packet;

        public PlayerTableMessage Packet
        {
            get { return _packet; }
            set
            {
                _packet = value;
                Refresh();
            }
        }

        private void Update()
        {
            if (Application.isPlaying)
            {
                bool visible =  Input.GetKey(KeyCode.Tab);
                if (!CustomNetworkManager.IsServer && !CustomNetworkManager.IsClient)
                    visible = false;

                // Only the first child is toggled, so this component keeps updating while the
                // table is hidden.
                transform.GetChild(0).gameObject.SetActive(visible);

                

                // Wheel input adds twice its delta to scroll, and the container eases toward that
                // height.
                scroll += Input.mouseScrollDelta.y * 2;

                container.transform.localPosition = Vector3.Lerp(container.transform.localPosition,
                    Vector3.up * scroll, Time.deltaTime * 5);
            }
        }

        private void Refresh()
        {
            for (int i = 0; i < container.childCount; i++)
            {
                var child = container.GetChild(i).gameObject;
                // Example is kept as the template; Destroy is deferred to the end of the frame, so
                // childCount and the child indices stay stable during the loop.
                if (child != Example.gameObject)
                    Destroy(child);
            }

            float curHeight = 0;
            if(Packet != null)
                for (int i = 0; i < Packet.Names.Length; i++)

                {
                    var newUnit = Instantiate(Example.gameObject).GetComponent<MultiplayerTableUnit>();
                    newUnit.Name.text = Packet.Names[i];
                    newUnit.Fish.text = Packet.Fish[i];
                    newUnit.Level.text = "-";
                    // A level of zero or less shows "-".
                    if (Packet.Levels[i] > 0)
                    {
                        newUnit.Level.text = string.Empty + Packet.Levels[i];
                    }
                    newUnit.Ping.text = string.Empty + Packet.Pings[i];
                    newUnit.gameObject.SetActive(true);
                    newUnit.transform.parent = Example.transform.parent;
                    // Rows stack 1.1 units apart below Example; e.g. the third row sits 2.2 units
                    // down.
                    newUnit.transform.localPosition = Example.transform.localPosition + curHeight * Vector3.down;


                    // The row whose name equals the local Steam persona name shows its sprite.
                    if (Packet.Names[i].Equals(Steamworks.SteamFriends.GetPersonaName()))
                        newUnit.sprite.gameObject.SetActive(true);

                    curHeight += 1.1f;
                }
        }

        void OnEnable()
        {
            scroll = 0;
            container.transform.localPosition = Vector3.zero;
            Example.gameObject.SetActive(false);
            Refresh();
        }
    }
}
