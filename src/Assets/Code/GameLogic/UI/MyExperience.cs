using UnityEngine;

namespace Assets.Code.GameLogic.UI
{
    /// <summary>
    /// Level of the player's creature and its progress toward the next level. Experience popups
    /// are shown at this widget's position.
    /// </summary>
    public class MyExperience : MonoBehaviour
    {
        public static MyExperience Instance;

        public tk2dSlicedSprite slided;

        public tk2dTextMesh LevelLabel;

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
            if (PlayerController.Instance != null)
            {
                var l = PlayerController.Instance.CurrentLivingEntity;
                if (l != null)
                {
                    LevelLabel.text = l.Level.ToString();
                    // The bar fills as experience nears the amount the next level needs, e.g.
                    // 0.3 of 0.4 required gives 75% of the full width.
                    slided.dimensions = new Vector2(Mathf.Clamp01(l.Experience / l.GetRequiredExp()) * _maxTile.x, _maxTile.y);
                }
            }
        }
    }
}
