using Assets.Code.UI;
using UnityEngine;

namespace Assets.Code.GameLogic.UI
{
    /// <summary>
    /// Health and hunger bars of the player's creature, and the respawn countdown after it is
    /// gone.
    /// </summary>
    public class MyFishState : MonoBehaviour
    {
        public static MyFishState Instance;

        /// <summary>
        /// Seconds left until a new creature may be chosen; set when the player's controller is
        /// destroyed.
        /// </summary>
        public static float RespawnTimer;

        public tk2dSlicedSprite HealthBar;

        public tk2dSlicedSprite HungerBar;

        public tk2dTextMesh RespawnLabel;

        private Vector2 _maxHealthTile;

        private Vector2 _maxHungerTile;

        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            // Full widths are taken from the sprites' starting dimensions.
            _maxHealthTile = HealthBar.dimensions;
            _maxHungerTile = HungerBar.dimensions;
        }

        private void Update()
        {
            var hasCreature = PlayerController.Instance != null && PlayerController.Instance.CurrentLivingEntity != null;
            if (hasCreature)
            {
                var l = PlayerController.Instance.CurrentLivingEntity;
                HealthBar.dimensions = new Vector2(Mathf.Clamp01(l.Health / l.MaxHealth) * _maxHealthTile.x, _maxHealthTile.y);
                // The stomach runs from 0 (starving) to 1 (full).
                HungerBar.dimensions = new Vector2(Mathf.Clamp01(l.Stomach) * _maxHungerTile.x, _maxHungerTile.y);
            }

            if (RespawnTimer > 0)
            {
                // Real seconds, so a paused or slowed game does not stretch the countdown.
                RespawnTimer -= Time.unscaledDeltaTime;
                if (RespawnTimer <= 0 && PlayerController.Instance == null && PlaytimeMenu.Instance != null && PlaytimeMenu.STATE)
                {
                    // The countdown is over: the menu opens so a new creature can be chosen.
                    PlaytimeMenu.Instance.Turn(false);
                }
            }

            // The countdown is shown only while there is no controlled creature.
            RespawnLabel.gameObject.SetActive(RespawnTimer > 0 && PlayerController.Instance == null);
            if (RespawnTimer > 0)
            {
                RespawnLabel.text = "Respawn in " + (int)System.Math.Ceiling(RespawnTimer);
            }
        }
    }
}
