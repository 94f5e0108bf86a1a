/*
 * Keeps one fruit hanging from this body. While there is no fruit, a countdown of respawnDelay
 * runs in physics time, and when it ends a new fruit is created at the joint's anchor and
 * connected to the spring joint. The fruit then grows each step until it reaches its MaxSize. When
 * the joint breaks, Current is cleared and the cycle starts again.
 */
using UnityEngine;

namespace Assets.Code.GameLogic.Things
{
    [RequireComponent(typeof (Rigidbody))]
    public class FruitSpawn : MonoBehaviour
    {
        public Fruit PrefabFruit;

        [SerializeField] private Fruit Current;
        private float GrowRate = 1.0f;

        [SerializeField]
        private float respawnDelay = 30;
        [SerializeField]
        private float _delay;

        private SpringJoint joint;

        /// <summary>
        /// Set when the countdown starts, so that _delay is reloaded only once for each empty
        /// period.
        /// </summary>
        private bool spawning;

        private void Start()
        {
        }

        private void CreateJoint()
        {
            joint = gameObject.AddComponent<SpringJoint>();
            joint.spring = 200;
            joint.damper = 1;
            joint.minDistance = 0.01f;
            joint.maxDistance = 0.05f;
            joint.breakForce = 1.0f;
            joint.breakTorque = 1.0f;
        }

        private void FixedUpdate()
        {
            if (Current == null)
            {
                if (!spawning)
                {
                    spawning = true;
                    _delay = respawnDelay;
                }

                // With 0.02 s steps, a respawnDelay of 30 takes 1500 steps.
                _delay -= Time.fixedDeltaTime;
                if (_delay <= 0)
                {
                    // Unity removes a joint when it breaks, so after each break a fresh joint is
                    // built here. Its break force of 1 lets a light pull free the fruit.
                    if (joint == null)
                        CreateJoint();

                    Current = (Instantiate(PrefabFruit.gameObject, transform.position + joint.anchor,
                        Quaternion.identity) as GameObject).GetComponent<Fruit>();
                    Current.Scale = PrefabFruit.MinSize;
                    joint.connectedBody = Current.rigidbody;

                    spawning = false;
                }
            }
            else
            {
                if (Current.Scale < Current.MaxSize)
                    Current.Scale += 0.005f*GrowRate;
            }
        }

        private void OnJointBreak(float breakForce)
        {
            Current = null;
        }
    }
}
