/*
 * While the in-game camera is inside this object's collider, eases the camera's FogReduce toward
 * this component's value on each physics step, and back toward 0 once the camera is outside.
 * Disabling the component sets it to 0 at once.
 */
using Assets.Code.Generic;
using UnityEngine;

public class FogReducer : MonoBehaviour
{
    public float FogReduce = 0.5f;

    private void FixedUpdate()
    {
        if (Monosingleton<Assets.Code.GameLogic.InGameCamera>.Exists)
        {
            if (GetComponent<Collider>().bounds.Contains(Assets.Code.GameLogic.InGameCamera.Instance.transform.position))
            {
                // The factor 2 × step is 0.04 at 50 steps per second, closing 4% of the gap each
                // step.
                Assets.Code.GameLogic.InGameCamera.Instance.FogReduce =

                    Mathf.Lerp(Assets.Code.GameLogic.InGameCamera.Instance.FogReduce, FogReduce,
                        Time.fixedDeltaTime * 2);

                Debug.Log("Reducing");
            }
            else
            {
                Assets.Code.GameLogic.InGameCamera.Instance.FogReduce = Mathf.Lerp(Assets.Code.GameLogic.InGameCamera.Instance.FogReduce, 0,
                    Time.fixedDeltaTime * 2);
            }
        }
    }

    void OnDisable()
    {
        if (Monosingleton<Assets.Code.GameLogic.InGameCamera>.Exists)
            Assets.Code.GameLogic.InGameCamera.Instance.FogReduce = 0;
    }
}
