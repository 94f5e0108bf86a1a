using UnityEngine;
using Code.Core.Client.UI.Scripts;
using Assets.Code;

/// <summary>
/// Icon of the player's ultimate ability, with a mark shown while the ultimate is on.
/// </summary>
public class MyUltimate : MonoBehaviour
{
    public Icon icon;
    public GameObject On;
    public static MyUltimate Instance;

    private Texture2D _shownIcon;

    void Awake()
    {
        Instance = this;
    }

    void Update()
    {
        if (PlayerController.Instance != null)
        {
            var entity = PlayerController.Instance.CurrentLivingEntity;
            if (entity != null)
            {
                // The icon follows the creature, which changes when the player takes over another.
                if (entity.Ultimate != null && entity.Ultimate.Icon != _shownIcon)
                {
                    _shownIcon = entity.Ultimate.Icon;
                    icon.Texture = _shownIcon;
                }
                On.SetActive(entity.UlimateOn);
            }
        }
    }
}
