/*
 * Each LateUpdate rotates this transform toward where its entity is heading, using the entity's up
 * and applying the rotation captured in Awake. If KeepLookingOnBite is set and the entity holds a
 * bite, it looks at the joint's connected anchor instead. It stops for a missing or dead entity.
 */
using UnityEngine;
using Assets.Code;

namespace Assets.Game.Code.Entities.Display
{
    public class FollowTargetRotation3 : MonoBehaviour
    {
        public LivingEntity e;
        Quaternion targetRotation;
        Quaternion initialRotation;
        public float Strenght = 0.5f;
        public float speed = 1f;
        public bool KeepLookingOnBite = false;
        // Use this for initialization
        void Awake()
        {
            initialRotation = transform.rotation;
        }
        // Update is called once per frame
        void LateUpdate()
        {
            if (e == null || e.Dead)
                return;

            if (KeepLookingOnBite && e.BittenInto != null)
            {
                Vector3 target = e._joint.connectedBody.transform.position + e._joint.connectedAnchor;
                transform.rotation = Quaternion.LerpUnclamped(transform.rotation, Quaternion.LookRotation(target - transform.position, e.transform.up) * initialRotation,
                Strenght);
            }
            else
            {

                // targetRotation follows e.TargetRotation at a rate of 3 times speed per second;
                // Strenght is an unclamped blend per frame, so values above 1 overshoot.
                targetRotation = Quaternion.Lerp(targetRotation, e.TargetRotation, Time.deltaTime * 3f * speed);
                transform.rotation = Quaternion.LerpUnclamped(transform.rotation, Quaternion.LookRotation(targetRotation * Vector3.forward, e.transform.up) * initialRotation, Strenght);
            }
        }
    }
}
