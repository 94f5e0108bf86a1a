/*
 * Free-flying spectator camera. Mouse motion turns a target rotation and keys move a target
 * position, and the transform eases toward both using unscaled time, so it still moves when
 * timeScale is lowered. Function-key combinations change timeScale and depth of field, the scroll
 * wheel changes field of view, and a ray on layer 8 stops the target short of geometry. Enabling
 * and disabling it toggles the MySpectator UI, and the component destroys itself once
 * SpectateButton.IsSpectating is false.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class SpectateController : MonoBehaviour {

    /// <summary>
    /// Point the camera eases toward; movement keys add to it and the collision ray can pull it
    /// back.
    /// </summary>
    private Vector3 targetPosiion;
    private float FOV;
    private Quaternion targetRotation = Quaternion.identity;
    /// <summary>
    /// Units per second of target movement; holding the Sprint key triples it for forward and
    /// strafe moves.
    /// </summary>
    private float speed = 5;
    public bool SmoothPosition = true;

	private void Start() {
        targetRotation = transform.rotation;
        targetPosiion = transform.position;
        // With no focal transform, depth of field focuses by focalLength, which F2 with plus or
        // minus adjusts.
        GetComponent<DepthOfField>().focalTransform = null;
        FOV = 60;
	}
    private void OnEnable()
    {
        Assets.Code.GameLogic.UI.MySpectator.Instance.gameObject.SetActive(true);


    }
    private void OnDisable()
    {
        Assets.Code.GameLogic.UI.MySpectator.Instance.gameObject.SetActive(false);
    }
	private void Update () {
        // Unless PlaytimeMenu.STATE is true, nothing runs, including the self-destroy check at the
        // end.
        if(!Assets.Code.UI.PlaytimeMenu.STATE)
        {
            return;
        }

        Quaternion rot = Quaternion.Euler(new Vector3(-Input.GetAxis("Mouse Y"), Input.GetAxis("Mouse X")));
        Quaternion lastRot = transform.rotation;
        targetRotation *= rot;
        // Mouse deltas can build up roll; it is wound back toward zero by unscaledDeltaTime of the
        // way each frame.
        Vector3 euler = targetRotation.eulerAngles;
        euler.z = 0;
        targetRotation = Quaternion.Lerp(targetRotation, Quaternion.Euler(euler), Time.unscaledDeltaTime);
        // At 60 fps the camera closes about 5% of the remaining turn each frame.
        transform.rotation = Quaternion.Lerp(lastRot, targetRotation,Time.unscaledDeltaTime * 3);

        if (Input.GetKey((KeyCode)Assets.Code.UI.Settings.Controls.Instance.Get(Assets.Code.UI.Settings.Controls.Setting.Forward))) {
            targetPosiion += transform.forward * Time.unscaledDeltaTime * (Input.GetKey((KeyCode)Assets.Code.UI.Settings.Controls.Instance.Get(Assets.Code.UI.Settings.Controls.Setting.Sprint)) ? 3 : 1) * speed;
        }
        if (Input.GetKey(KeyCode.A)) {
            targetPosiion += transform.right * Time.unscaledDeltaTime * (Input.GetKey((KeyCode)Assets.Code.UI.Settings.Controls.Instance.Get(Assets.Code.UI.Settings.Controls.Setting.Sprint)) ? 3 : 1) * -speed;
        }
        if (Input.GetKey(KeyCode.D)) {
            targetPosiion += transform.right * Time.unscaledDeltaTime * (Input.GetKey((KeyCode)Assets.Code.UI.Settings.Controls.Instance.Get(Assets.Code.UI.Settings.Controls.Setting.Sprint)) ? 3 : 1) * speed;
        }
        if(Input.GetKey((KeyCode)Assets.Code.UI.Settings.Controls.Instance.Get(Assets.Code.UI.Settings.Controls.Setting.Backward))) {
            // Moving backward ignores the Sprint multiplier.
            targetPosiion += transform.forward * -1 * Time.unscaledDeltaTime * speed;
        }
        Camera cam = GetComponent<Camera>();
        if(Input.GetKey(KeyCode.F1))
        {
            if (Input.GetKeyDown(KeyCode.Plus)  || Input.GetKeyDown(KeyCode.KeypadPlus))
            {
                // F1 with plus lowers timeScale by 0.15 and F1 with minus raises it, clamped to
                // 0.05–1; for example, 1 becomes 0.85.
                Time.timeScale = Mathf.Clamp(Time.timeScale - 0.15f, 0.05f, 1);
            }
        }
        if (Input.GetKey(KeyCode.F1))
        {
            if (Input.GetKeyDown(KeyCode.Minus) || Input.GetKeyDown(KeyCode.KeypadMinus))
            {
                Time.timeScale = Mathf.Clamp(Time.timeScale + 0.15f, 0.05f, 1);
            }
        }

        if (Input.GetKey(KeyCode.F2))
        {
            if (Input.GetKeyDown(KeyCode.Plus) || Input.GetKeyDown(KeyCode.KeypadPlus))
            {
                cam.GetComponent<DepthOfField>().focalLength += 0.5f;
            }
        }
        if (Input.GetKey(KeyCode.F2))
        {
            if (Input.GetKeyDown(KeyCode.Minus) || Input.GetKeyDown(KeyCode.KeypadMinus))
            {
                cam.GetComponent<DepthOfField>().focalLength -= 0.5f;
            }
        }
        if (Input.GetKey(KeyCode.F3))
        {
            if (Input.GetKeyDown(KeyCode.Plus) || Input.GetKeyDown(KeyCode.KeypadPlus))
            {
                cam.GetComponent<DepthOfField>().aperture += 0.5f;
            }
        }
        if (Input.GetKey(KeyCode.F3))
        {
            if (Input.GetKeyDown(KeyCode.Minus) || Input.GetKeyDown(KeyCode.KeypadMinus))
            {
                cam.GetComponent<DepthOfField>().aperture -= 0.5f;
            }
        }
        FOV += Input.mouseScrollDelta.y;
        // The requested field of view stays within 25–125 degrees and the camera eases toward it
        // at 3 × unscaledDeltaTime.
        FOV = Mathf.Clamp(FOV, 25, 125);
        cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, FOV, Time.unscaledDeltaTime * 3);
        RaycastHit hit;
        // Casts along the pending move; if it would pass through layer 8, the target is put 0.3
        // units out from the hit surface.
        if (Physics.Raycast(transform.position, targetPosiion - transform.position, out hit, (targetPosiion - transform.position).magnitude, 1 << 8))
        {
            targetPosiion = hit.point + hit.normal * 0.3f;
        }
        // With SmoothPosition off, the factor 1 snaps straight to the target.
        transform.position = Vector3.Lerp(transform.position, targetPosiion, SmoothPosition ? Time.unscaledDeltaTime : 1);
        if (!SpectateButton.IsSpectating)
        {
            Destroy(this);
        }
	}
}
