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
            var l = PlayerController.Instance.CurrentLivingEntity;
            if (l != null)
            {
                // The icon follows the creature, which changes when the player takes over another.
                if (l.Ultimate != null && l.Ultimate.Icon != _shownIcon)
                {
                    _shownIcon = l.Ultimate.Icon;
                    icon.Texture = _shownIcon;
                }
                On.SetActive(l.UlimateOn);
            }
        }
    }
}
