/*
 * A trigger volume that pushes every rigidbody inside it along the forward direction captured at
 * Start.
 */
namespace Assets.Code.GameLogic.Maps
{
    using UnityEngine;

    [ExecuteInEditMode]
    public class Flow : MonoBehaviour
    {
        public float Intensity = 1f;
        public float Power = 1f;
        public ParticleSystem p;
        public ParticleSystem p2;
        public ParticleSystem p3;
        private Vector3 forward;

        // Use this for initialization
        private void Start()
        {
            this.forward = this.transform.forward;
        }

        private void OnTriggerStay(Collider other)
        {
            // Acceleration is forward × Intensity × Power × (0.1 + drag) × 0.1; with both factors
            // at 1 and drag 0.9 that gives 0.1, so bodies with more drag get pushed harder.
            if (other.attachedRigidbody)
                other.attachedRigidbody.AddForce(forward * this.Intensity * this.Power * (0.1f + other.attachedRigidbody.drag) * 0.1f, ForceMode.Acceleration);
        }
    }
}
