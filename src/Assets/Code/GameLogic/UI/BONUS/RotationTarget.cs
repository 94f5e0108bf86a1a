using Assets.Code.UI;
using UnityEngine;

namespace Assets.Code.GameLogic.UI.BONUS
{
    // just an indicator
    public class RotationTarget : MonoBehaviour
    {
        private void Update()
        {
            // The marker's first child is hidden whenever there is no player creature (an egg is
            // none) or in-game camera to project from.
            if (PlayerController.Instance == null || PlayerController.Instance.CurrentLivingEntity == null || !InGameCamera.Exists)
            {
                transform.GetChild(0).gameObject.SetActive(false);
                return;
            }
            transform.GetChild(0).gameObject.SetActive(true);
            // Places the marker 5 units from the player along the target rotation. It is projected
            // to the screen by the in-game camera, then into world space by the UI camera.
            transform.position = UICamera.Instance.GetComponent<Camera>().ScreenToWorldPoint(
                                        InGameCamera.Instance.GetComponent<Camera>().WorldToScreenPoint
                               (
                                        PlayerController.Instance.CurrentLivingEntity.TargetRotation * transform.forward * 5 
                                            + PlayerController.Instance.transform.position));
            transform.localEulerAngles = new Vector3(0, 0,
                (PlayerController.Instance.CurrentLivingEntity.TargetRotation*transform.forward).z);
        }
    }
}
