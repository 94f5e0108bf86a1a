/*
 * Turns this transform toward Display's target heading and, when DoRaycast is set, bends that aim
 * away from obstacles. FixedUpdate casts along rayCastDirection in the target frame against layers
 * 8 and 9. On a hit it stores a unit direction from here toward a point pushed off the surface
 * along its normal, reversed if Negative. LateUpdate smooths that direction and blends it into the
 * heading by a weight that rises or falls as hits come and go. With OnlyOnCollision, the transform
 * is left alone while that weight is near zero.
 */
using UnityEngine;
using Assets.Code;

namespace Assets.Game.Code.Entities.Display
{
    public class FollowTargetRotationDodge : MonoBehaviour
    {
        public LivingEntity Display;
        public float Strenght = 0.5f;
        public float RaycastLenght = 1f;
        public float OffsetMultiplier = 0.33f;
        public bool DoRaycast;
        public bool Negative;
        public bool OnlyOnCollision;
        public Vector3 rayCastDirection = Vector3.forward;
        private Quaternion initialRotation;
        private bool applyAdditionalPos;
        private Vector3 additionalPosition = Vector3.zero;
        private Vector3 additionalPositionSmoothed = Vector3.zero;
        private float additionalPosWeight;
        public float Intensity = 1f;

        // Use this for initialization
        void Start()
        {
            initialRotation = transform.rotation;
        }

        // Update is called once per frame
        void LateUpdate()
        {
            if (DoRaycast)
            {

                // The smoothed direction keeps following the last stored hit even after hits stop,
                // so it fades from where it was rather than snapping.
                additionalPositionSmoothed = Vector3.Lerp(additionalPositionSmoothed, additionalPosition, Time.deltaTime * 3f);

                if (additionalPosWeight > 0.01f)
                {
                    // Above a weight of 0.01 the look direction blends the heading with the
                    // smoothed dodge direction; a weight of 0.5 aims halfway between them.
                    transform.rotation = Quaternion.LerpUnclamped(transform.rotation, Quaternion.LookRotation(Vector3.Lerp(Display.TargetRotation * Vector3.forward, additionalPositionSmoothed, additionalPosWeight), Display.transform.up) * initialRotation,
                        Strenght * Intensity);
                }
                else
                {
                    if (!OnlyOnCollision)
                    {
                        transform.rotation = Quaternion.LerpUnclamped(transform.rotation, Quaternion.LookRotation(Display.TargetRotation * Vector3.forward, Display.transform.up) * initialRotation,
                            Strenght * Intensity);
                    }
                }

                // The weight moves by 3 per second and is clamped to [0, 1], so a full rise or
                // fall takes about a third of a second.
                additionalPosWeight += ((!applyAdditionalPos) ? -Time.deltaTime : Time.deltaTime) * 3f;
                additionalPosWeight = Mathf.Clamp01(additionalPosWeight);
            }
            else
            {
                transform.rotation = Quaternion.LerpUnclamped(transform.rotation, Quaternion.LookRotation(Display.TargetRotation * Vector3.forward, Display.transform.up) * initialRotation,
                    Strenght*Intensity);

                // Here the weight only shrinks and is not clamped; the next frame with DoRaycast
                // on clamps it back into [0, 1].
                additionalPosWeight -= Time.deltaTime;
            }
        }

        void FixedUpdate()
        {
            if (DoRaycast)
            {
                RaycastHit hit = new RaycastHit();
                if (Physics.Raycast(transform.position, Display.TargetRotation * rayCastDirection, out hit,
                    RaycastLenght * Display.Scale, 512 | 256))
                {
                    // Both the ray length and the push off the surface scale with Display.Scale;
                    // with RaycastLenght 1, OffsetMultiplier 0.33 and Scale 2, the ray reaches 2
                    // units and the point sits 0.66 units off the surface.
                    additionalPosition = hit.point + hit.normal * RaycastLenght * OffsetMultiplier* Display.Scale;
                    additionalPosition = (additionalPosition - transform.position).normalized*((!Negative)? 1f: -1f);
                    applyAdditionalPos = true;
                }
                else
                {
                    applyAdditionalPos = false;
                }
            }
        }

        void OnDrawGizmos()
        {
            if (DoRaycast && enabled)
            {

                Gizmos.color = Color.red;
                // The gizmo ignores Display.Scale, so it shows the unscaled ray length.
                Gizmos.DrawLine(transform.position, transform.position + Display.TargetRotation * rayCastDirection.normalized * RaycastLenght);
            }
        }
    }
}
