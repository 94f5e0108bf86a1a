/*
 * Shows the current player's active ability: its icon and hotkey when enabled, and a bar whose
 * width follows the cooldown each frame. Awake registers the static Instance, and Start records
 * the bar's full size, which Update scales.
 */
using UnityEngine;
using Code.Core.Client.UI.Scripts;
using Assets.Code;

public class MyActive : MonoBehaviour
{
    public tk2dSlicedSprite slided;
    public Icon icon;
    public static MyActive Instance;

    public tk2dTextMesh HotKey;

    void Awake()
    {
        Instance = this;
    }

    Vector2 maxTile;

    // Use this for initialization
    void Start()
    {
        // Full size of the bar as laid out in the scene; Update measures the width against it.
        maxTile = slided.dimensions;
    }

    void OnEnable()
    {
        if (PlayerController.Instance != null)
        {
            var entity = PlayerController.Instance.CurrentLivingEntity;
            // The Action2 setting is cast to KeyCode so the label shows the key's name.
            HotKey.text = ((KeyCode)Assets.Code.UI.Settings.Controls.Instance.Get(Assets.Code.UI.Settings.Controls.Setting.Action2)).ToString();
            if (entity != null && entity.Active != null)
            {
                icon.Texture = entity.Active.Icon;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (PlayerController.Instance != null)
        {
            var entity = PlayerController.Instance.CurrentLivingEntity;

            if (entity != null && entity.Active != null)
            {
                // Width grows as the cooldown drains, e.g. cooldown 10 with 4 remaining gives 60%
                // of the full width.
                slided.dimensions = new Vector2((entity.Active.Cooldown - entity.ActiveCooldown) / entity.Active.Cooldown * maxTile.x, maxTile.y);
            }
        }
    }

    public void WasActivated()
    {
    }

}
