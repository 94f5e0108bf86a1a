/*
 * Keeps Bumph and Shrimp food topped up inside the box from StartVector to EndVector, on the host
 * only, since clients disable it in Start. Each frame the coroutine checks both counts and places
 * at most one of each, raycasting straight down onto layer 8 from a random point. SpawnLikeFood
 * places any prefab with the same Bumph-style raycast and returns it.
 */
namespace Assets.Code.Maps
{
    using System.Collections;
    using System.Collections.Generic;
    using GameLogic.Things.Foods;
    using Things;
    using UnityEngine;
    using UnityEngine.Networking;

    public class FoodGenerator : MonoBehaviour
    {
        private float Range;

        public int ShrimpAmount = 10;

        public int BumphAmount = 30;

        public List<Bumph> BumphList;

        public List<Shrimp> ShrimpList;

        public Vector3 StartVector;

        public Vector3 EndVector;

        // Use this for initialization
        private void Start()
        {
            if (CustomNetworkManager.IsClient)
            {
                this.enabled = false;
                return;
            }

            // Map.Instance must exist here, since Start reads its root size without a null check.
            this.Range = Map.Instance.Root._size.x;

            this.StartCoroutine(this.CheckAndSpawn());
        }

        private IEnumerator CheckAndSpawn()
        {
            while (true)
            {
                yield return new WaitForEndOfFrame();

                // Refills once the count falls below 66% of the target; with BumphAmount 30 that
                // means 19 or fewer.
                if (Bumph.Amount < BumphAmount * 0.66f)
                {
                    RaycastHit raycastHit;

                    // The ray starts at the water level and reaches 500 units down; on a miss
                    // nothing spawns and the next frame tries a new point.
                    Physics.Raycast(new Vector3(Random.Range(this.StartVector.x, this.EndVector.x), ActiveThing.WaterLevel, Random.Range(this.StartVector.z, this.EndVector.z)), Vector3.down, out raycastHit, 500, 1 << 8);

                    if (raycastHit.collider != null)
                    {
                        var prefab = this.BumphList[Random.Range(0, this.BumphList.Count)];
                        // The food sits one seventh of the surface normal above the hit point,
                        // facing along the normal.
                        var food = (Instantiate(prefab.gameObject, raycastHit.point + raycastHit.normal / 7, Quaternion.LookRotation(raycastHit.normal)) as GameObject).GetComponent<Things.Food>();

                        food.Scale = Random.Range(food.MinSize, food.MaxSize);

                        if (CustomNetworkManager.IsServer)
                            NetworkServer.Spawn(food.gameObject);
                    }
                }

                if (Shrimp.Amount < ShrimpAmount * 0.66f)
                {
                    RaycastHit raycastHit;

                    // Unlike Bumph, the Shrimp ray starts at y 0, and the shrimp is placed a full
                    // normal above the hit with identity rotation.
                    Physics.Raycast(new Vector3(Random.Range(this.StartVector.x, this.EndVector.x), 0, Random.Range(this.StartVector.z, this.EndVector.z)), Vector3.down, out raycastHit, 500, 1 << 8);

                    if (raycastHit.collider != null)
                    {
                        var food = (Instantiate(this.ShrimpList[Random.Range(0, this.ShrimpList.Count)].gameObject, raycastHit.point + raycastHit.normal, Quaternion.identity) as GameObject).GetComponent<Things.Food>();

                        food.Scale = Random.Range(food.MinSize, food.MaxSize);

                        if (CustomNetworkManager.IsServer)
                            NetworkServer.Spawn(food.gameObject);
                    }
                }
            }
            // ReSharper disable once IteratorNeverReturns
        }

        /// <summary>
        /// Returns null when the ray misses; it does not call NetworkServer.Spawn, so networking
        /// the object is left to the caller.
        /// </summary>
        public ActiveThing SpawnLikeFood(GameObject o)
        {
            RaycastHit raycastHit;

            Physics.Raycast(new Vector3(Random.Range(this.StartVector.x, this.EndVector.x), ActiveThing.WaterLevel, Random.Range(this.StartVector.z, this.EndVector.z)), Vector3.down, out raycastHit, 500, 1 << 8);

            if (raycastHit.collider != null)
            {
                var thing = (Instantiate(o, raycastHit.point + raycastHit.normal / 7, Quaternion.LookRotation(raycastHit.normal)) as GameObject).GetComponent<ActiveThing>();

                thing.Scale = Random.Range(thing.MinSize, thing.MaxSize);

                return thing;
            }

            return null;
        }

        private void OnDrawGizmos()
        {
            // Draws the spawn area as a wire box in the editor.
            Gizmos.DrawWireCube((this.StartVector + this.EndVector) / 2, this.EndVector - this.StartVector);
        }
    }
}
