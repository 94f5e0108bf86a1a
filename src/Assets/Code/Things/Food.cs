/*
 * The base class for edible things. Each piece registers in a shared set from Start until
 * OnDestroy, and OnFoodAppeared is raised for each one in Start. Its physics logic runs once a
 * second. When it is dead and cannot be sucked in under the current game mode, it breaks into the
 * foods listed in SplitsInto and removes itself. BonusValue is its experience value. In the
 * editor, for food with parts, it is recomputed as the sum of those parts.
 */
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.Libaries;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Code.Things
{
    public class Food : ActiveThing
    {
        public static HashSet<Food> AllFood = new HashSet<Food>();
        public bool CanBeSuckedIn;
        public bool CanBeSuckedInSurvival;

        [Range(0.1f, 30f)]
        public float BonusValue = 1f;
        /// <summary>
        /// Each entry is either a child of this food, which is switched on when it breaks, or a
        /// prefab, which is created next to it.
        /// </summary>
        public List<Food> SplitsInto;

        private float _lastTimeUpdated;

        /// <summary>
        /// Static, so a subscriber receives every food of every subclass.
        /// </summary>
        public static event Action<Food> OnFoodAppeared;
        public float Magnitude { get; set; }

        protected override void Start()
        {
            base.Start();

            AllFood.Add(this);

            rigidbody = GetComponent<Rigidbody>();

            if (OnFoodAppeared != null)
                OnFoodAppeared(this);

            RecalculatePositionUpdate();
        }

        protected override void FixedUpdate()
        {
            // Everything below, including base.FixedUpdate, runs once per second of physics time:
            // once every 50 steps at 0.02 s. Subclasses that call this first still run their own
            // code every step.
            _lastTimeUpdated -= Time.fixedDeltaTime;
            if (_lastTimeUpdated > 0)
                return;

            _lastTimeUpdated = 1;
            base.FixedUpdate();

            if (CustomNetworkManager.IsClient || CustomNetworkManager.IsServer)
                if (!hasAuthority)
                    return;

            // Survival mode checks CanBeSuckedInSurvival, and other modes check CanBeSuckedIn.
            // Food that can be sucked in stays whole while dead.
            if (Dead)
                if (Gameplay.Instance.GameMode == Gameplay.Mode.Survival ? !CanBeSuckedInSurvival : !CanBeSuckedIn)
                    BreakIntoMeat();
        }

        public override void BreakIntoMeat()
        {
            // With an empty list nothing happens, and the food is not removed.
            if (SplitsInto.Count > 0)
            {
                // Created parts line up along the food's forward axis at -0.5, -0.3, -0.1 and so
                // on, times Scale. At Scale 2 the first two sit at -1.0 and -0.6. Child parts do
                // not advance this offset.
                float increment = -0.5f;
                List<Food> foods = new List<Food>();
                foreach (Food prefab in SplitsInto)
                {
                    Food spawnedFood = prefab;
                    if (spawnedFood.transform.parent == transform)
                    {
                        spawnedFood.gameObject.SetActive(true);
                        foods.Add(spawnedFood);
                    }
                    else
                    {
                        spawnedFood = (Instantiate(prefab.gameObject,
                            transform.position + transform.forward * Scale * increment, transform.rotation)
                            as GameObject).GetComponent<Food>();
                        increment += 0.2f;
                        foods.Add(spawnedFood);
                    }

                    // Moving the parts to this food's parent keeps them from sitting under this
                    // food when it is removed.
                    spawnedFood.gameObject.transform.parent = transform.parent;
                    // On a server, each part is spawned on the network with authority given to the
                    // local client's connection.
                    if (CustomNetworkManager.IsServer)
                        NetworkServer.SpawnWithClientAuthority(spawnedFood.gameObject,
                            CustomNetworkManager.Instance.ServerToLocalClientConnection);
                }

                if (OnDestroyToFood != null)
                    OnDestroyToFood(foods);

                Remove();
            }
        }

        /// <summary>
        /// Unity calls this in the editor. Parts worth 2 and -1.5 give a BonusValue of 3.5, because
        /// absolute values are summed. Both branches add the same thing.
        /// </summary>
        private void OnValidate()
        {
            if (SplitsInto.Count > 0)
            {
                BonusValue = 0;
                foreach (Food splitFood in SplitsInto)
                    if (splitFood.transform.parent == transform)
                        BonusValue += Mathf.Abs(splitFood.BonusValue);
                    else
                        BonusValue += Mathf.Abs(splitFood.BonusValue);
            }
        }

        public override float GetExpValue()
        {
            return BonusValue;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            AllFood.Remove(this);
        }
    }
}
