/*
 * Holds the sprite and text meshes of one table row, which MultiplayerTable fills and clones per
 * player.
 */
using UnityEngine;


namespace Assets.Code.GameLogic.UI.Dialogues
{
    public class MultiplayerTableUnit : MonoBehaviour
    {
        public tk2dSlicedSprite sprite;
        public tk2dTextMesh Name;
        public tk2dTextMesh Fish;
        public tk2dTextMesh Level;
        public tk2dTextMesh Coins;
        public tk2dTextMesh KDA;
        public tk2dTextMesh Ping;

    }
}
