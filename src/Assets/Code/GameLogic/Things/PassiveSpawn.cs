/*
 * Spawns copies of the ToSpawn food prefab at random offsets around this object and keeps no more
 * than MaxCount of them alive. Start picks a random first delay between 0 and Delay. Update drops
 * destroyed entries, holds the timer while the list is full, and otherwise counts down and calls
 * Spawn. OnDisable and OnEnable subtract the time spent disabled from the countdown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Code.GameLogic.Things
{
    public class PassiveSpawn : MonoBehaviour
    {
        public Assets.Code.Things.Food ToSpawn;
        public float Delay = 60f;
        public int MaxCount = 1;
        protected List<Assets.Code.Things.Food> _spawned;
        private float actualDelay;
        public float radius;

        /// <summary>
        /// The -1 means "never disabled", so the first OnEnable, which runs before Start, leaves
        /// actualDelay alone.
        /// </summary>
        private float timeDeactivated = -1;

        protected virtual void Start()
        {
            _spawned = new List<Assets.Code.Things.Food>();
            actualDelay = Random.Range(0f, Delay);
        }

        void OnEnable()
        {
            if (timeDeactivated > 0)
            {
                // Example: disabled at t=10 and re-enabled at t=25 with 20 s left gives 5 s left.
                actualDelay -= Time.time - timeDeactivated;
            }
        }

        void OnDisable()
        {
            timeDeactivated = Time.time;
        }


        protected virtual void Update()
        {
            // Food that was eaten or destroyed frees its place.
            _spawned.RemoveAll(food => food == null);
            if (_spawned.Count >= MaxCount)
            {
                // While full, the timer is pinned at Delay, so a freed slot waits a whole Delay
                // before it is refilled.
                actualDelay = Delay;
                return;
            }

            actualDelay -= Time.deltaTime;

            if (actualDelay < 0f)
            {
                // Adding Delay instead of assigning it keeps the overshoot: -0.02 becomes Delay -
                // 0.02.
                actualDelay += Delay;

                Spawn();
            }
        }

        protected virtual void Spawn()
        {
            // Each axis is offset independently within ±radius, so spawn points fill a cube, not a
            // sphere.
            var go =
                Instantiate(ToSpawn.gameObject, transform.position + new Vector3(Random.Range(-radius, radius), Random.Range(-radius, radius), Random.Range(-radius, radius)),
                    Quaternion.identity) as GameObject;

            var food = go.GetComponent<Assets.Code.Things.Food>();

            _spawned.Add(food);
        }
    }
}
