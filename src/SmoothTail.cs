/*
 * Records the tail's world position in each LateUpdate into a history of memory entries, newest at
 * index 0 and older ones shifted one place up. Start registers it with the parent LivingEntity
 * through AddTail. OnEnable fills every entry with the current position, so the history starts
 * valid after each enable.
 */
using UnityEngine;

public class SmoothTail : Tail
{
    private Quaternion Default;

    private Vector3[] Positions;
    private float Lerp;

    private void Start()
    {
        Thing = GetComponentInParent<Assets.Code.LivingEntity>();
        if (Thing != null)
        {
            Thing.AddTail(this);
            Default = transform.rotation;
        }
    }

    private void OnEnable()
    {
        if (Positions == null)
        {
            Positions = new Vector3[memory];
        }

        for (int i = 0; i < memory; i++)
        {
            Positions[i] = transform.position;
        }
    }

    private void LateUpdate()
    {
        // With no owner, or a dead one, the history stops updating and keeps its last positions.
        if (Thing != null && !Thing.Dead)
        {
            Vector3 pos = transform.position;
            Push();
            Positions[0] = pos;
        }
    }

    private void Push()
    {
        // Runs from the end down so that each entry is copied before it is overwritten.
        for (int i = memory - 1; i >= 1; i--)
        {
            Positions[i] = Positions[i - 1];
        }
    }
}
