/*
 * A food that, offline or with authority, adds a downward acceleration of one unit in every
 * physics step, while the inherited Food logic runs only once a second.
 */
using UnityEngine;

namespace Assets.Code.Things.Foods
{
    public class Bone : Food
    {
        protected override void FixedUpdate()
        {
            base.FixedUpdate();

            if (CustomNetworkManager.IsClient || CustomNetworkManager.IsServer)
                if (!hasAuthority)
                    return;

            if (rigidbody != null)
                rigidbody.AddForce(Vector3.down, ForceMode.Acceleration);
        }
    }
}
