/*
 * Puts the player into spectating: sets the flag, calls PlaytimeMenu Turn(true) and kills the
 * current entity with a huge self-inflicted hit.
 */
using UnityEngine;
using Assets.Code;

public class SpectateButton : MonoBehaviour
{

    public static bool IsSpectating = true;

    void CLick()
    {
        IsSpectating = true;
        Assets.Code.UI.PlaytimeMenu.Instance.Turn(true);
        if (PlayerController.Instance != null)
        {
            PlayerController.Instance.CurrentLivingEntity.TakeDamage(1000000000, PlayerController.Instance.CurrentLivingEntity, LivingEntity.DamageType.Normal);
        }
    }

}
