/*
 * Resume handler that calls Turn(true) on the PlaytimeMenu singleton.
 */
using Assets.Code.UI;
using UnityEngine;

public class ResumeButton : MonoBehaviour
{

    private void Resume()
    {
        PlaytimeMenu.Instance.Turn(true);
    }
}
