using UnityEngine;
using Code.Core.Client.UI.Scripts;
using Assets.Code;

/// <summary>
/// Gauge of the player's passive ability, showing its icon and how charged it is.
/// </summary>
public class MyPassive : MonoBehaviour
{
    public tk2dSlicedSprite slided;
    public Icon icon;
    public static MyPassive Instance;

    private Texture2D _shownIcon;

    private Vector2 _maxTile;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // Full width is taken from the sprite's starting dimensions.
        _maxTile = slided.dimensions;
    }

    void Update()
    {
        if (PlayerController.Instance != null)
        {
            var entity = PlayerController.Instance.CurrentLivingEntity;
            if (entity != null)
            {
                // The icon follows the creature, which changes when the player takes over another.
                if (entity.Passive != null && entity.Passive.Icon != _shownIcon)
                {
                    _shownIcon = entity.Passive.Icon;
                    icon.Texture = _shownIcon;
                }
                // PassiveValue runs from 0 to 1, e.g. 0.4 gives 40% of the full width.
                slided.dimensions = new Vector2(entity.PassiveValue * _maxTile.x, _maxTile.y);
            }
        }
    }
}
