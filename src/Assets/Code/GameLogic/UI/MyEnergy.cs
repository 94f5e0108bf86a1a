using UnityEngine;

namespace Assets.Code.GameLogic.UI
{
    /// <summary>
    /// Energy bar of the player's creature, with the counts of the player's eggs and babies.
    /// </summary>
    public class MyEnergy : MonoBehaviour
    {
        public static MyEnergy Instance;

        public tk2dSlicedSprite slided;

        public tk2dTextMesh EggsLabel;

        public tk2dTextMesh BabiesLabel;

        /// <summary>
        /// Eggs the player has laid that have not hatched or been lost yet.
        /// </summary>
        public int Eggs;

        /// <summary>
        /// The player's babies that are alive and not grown up yet.
        /// </summary>
        public int Babies;

        private Vector2 _maxTile;

        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            // Full width is taken from the sprite's starting dimensions.
            _maxTile = slided.dimensions;
        }

        private void Update()
        {
            // A counter is shown only while there is something to count.
            EggsLabel.text = Eggs.ToString();
            EggsLabel.gameObject.SetActive(Eggs > 0);
            BabiesLabel.text = Babies.ToString();
            BabiesLabel.gameObject.SetActive(Babies > 0);

            if (PlayerController.Instance != null)
            {
                var l = PlayerController.Instance.CurrentLivingEntity;
                if (l != null)
                {
                    // Energy runs from 0 to 1, so half energy gives half the full width.
                    slided.dimensions = new Vector2(Mathf.Clamp01(l.Energy) * _maxTile.x, _maxTile.y);
                }
            }
        }
    }
}
