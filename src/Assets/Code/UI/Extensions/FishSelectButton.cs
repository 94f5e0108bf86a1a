using System.Collections;
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.Maps;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Code.UI.Extensions
{
    /// <summary>
    /// One creature in the creature carousel; clicking it selects it in its FishSelectFilterButton.
    /// Built by FishSelectFilterButton from a template.
    /// </summary>
    public class FishSelectButton : MonoBehaviour
    {
        /// <summary>
        /// The creature the player chose to play, set when the player spawns from the carousel and
        /// read when the player is spawned; null until chosen, and again after a server's new rules.
        /// </summary>
        public static LivingEntity CurrentlySelectedLivingEntity;

        /// <summary>
        /// Skin index of the chosen creature, -1 for the base creature.
        /// </summary>
        public static int SkinId = -1;

        public FishSelectFilterButton Filter;
        public LivingEntity ThisLivingEntity;

        /// <summary>
        /// Shown over creatures that are still locked.
        /// </summary>
        public tk2dSprite LockedSprite;

        /// <summary>
        /// The thumbnail model's animation.
        /// </summary>
        public Animation Animation;

        /// <summary>
        /// The creature's name label on this button.
        /// </summary>
        public tk2dTextMesh Text
        {
            get { return GetComponent<tk2dTextMesh>(); }
        }

        /// <summary>
        /// Spawns the chosen creature and skin as the player's at one of its spawns, a frame after
        /// play is turned on (the creature select kills a creature it replaces after that), unless
        /// a living creature or the player's egg is played. Offline it gets its PlayerController
        /// here; hosted or joined the server is asked (OnServerAddPlayer), and the local player gets
        /// it in OnStartLocalPlayer.
        /// </summary>
        public static IEnumerator SpawnSelected()
        {
            yield return null;
            if ((PlayerController.Instance != null && (PlayerController.Instance.CurrentEgg != null || !PlayerController.Instance.CurrentLivingEntity.Dead)) || CurrentlySelectedLivingEntity == null)
            {
                yield break;
            }
            if (CustomNetworkManager.IsServer || CustomNetworkManager.IsClient)
            {
                // A creature played before still holds the player slot: it is freed first.
                if (CustomNetworkManager.Instance.LocalClientToServerConnection.playerControllers.Exists(p => p.gameObject != null))
                {
                    ClientScene.RemovePlayer(0);
                }
                ClientScene.AddPlayer(CustomNetworkManager.Instance.LocalClientToServerConnection, 0, new FishSpawnRequestMessage { livingEntityPath = "NPCS/" + CurrentlySelectedLivingEntity.name, skin = SkinId });
            }
            else
            {
                // Survival may start the player from tiny: its egg (driven until it hatches) or baby.
                ActiveThing spawned = NpcGenerator.Instance.Spawn(CurrentlySelectedLivingEntity, !Gameplay.Instance[Gameplay.B.StartFromTiny], SkinId);
                EggSphere egg = spawned as EggSphere;
                if (egg != null)
                {
                    egg.IsPlayer = true;
                }
                spawned.gameObject.AddComponent<PlayerController>();
            }
        }

        private void Start()
        {
            // Hooked in Start, as clones get no subscriptions from their template.
            GetComponent<tk2dUIItem>().OnClick += () => this.Filter.OnClicked(this);
        }
    }
}
