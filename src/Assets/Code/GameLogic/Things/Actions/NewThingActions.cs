/*
 * Holds the bite action and a registry that builds actions from prefabs. ThingActions loads every
 * ThingAction prefab under Resources/ThingActions once, keyed by its type, and Spawn instantiates
 * a copy. Bite opens and closes the owner's mouth over time in LateUpdate. Once the mouth has been
 * open long enough, FixedUpdate passes each eligible thing in the owner's eater to AttemptToBite,
 * or sends a networked command instead. Teeth sprites fade in during the bite and are tinted while
 * something is in the mouth.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;
using System.Collections.Generic;
using Assets.Code.GameLogic.Things.Crabs;
using Assets.Code.Generic;
using Assets.Code.Things;
using Assets.Code.Maps;
using Assets.Code.GameLogic.Audio;
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.GameLogic.Things.SpecialFishes;
using Assets.Code.GameLogic.Things.Abilities.Extensions.Passives;
using Assets.Code.GameLogic.Things.Abilities.Extensions;

namespace Assets.Code.GameLogic.Things.Actions
{
    public static class ThingActions
    {

        private static Dictionary<ThingAction.Type, ThingAction> prefabs;

        /// <summary>
        /// Dictionary.Add throws on a duplicate type, which would fail the whole static
        /// initialization.
        /// </summary>
        static ThingActions()
        {
            prefabs = new Dictionary<ThingAction.Type, ThingAction>();

            foreach (var prefab in Resources.LoadAll<ThingAction>("ThingActions"))
            {
                prefabs.Add(prefab._Type, prefab);
            }
        }

        /// <summary>
        /// A type with no loaded prefab throws KeyNotFoundException.
        /// </summary>
        public static ThingAction Spawn(ThingAction.Type t)
        {
            return GameObject.Instantiate(prefabs[t].gameObject).GetComponent<ThingAction>();
        }
        
    }

    public class Bite : ThingAction
    {
        private bool Damaged;

        public tk2dSprite TopTeeth;

        public tk2dSprite BottomTeeth;

        private bool _somethingIn;

        

        private bool SomethingIn
        {
            get
            {
                return _somethingIn;
            }
            set
            {
                if(_somethingIn != value)
                {
                    _somethingIn = value;
                    
                }
            }
        }

        /// <summary>
        /// Things already bitten during this action; cleared by reset so one action bites each
        /// target at most once.
        /// </summary>
        private List<ActiveThing> damagedThings = new List<ActiveThing>();

        public override void reset()
        {
            base.reset();
            Damaged = false;
            damagedThings.Clear();
            _somethingIn = false;
            var color = new Color(1, 1, 1);
            color.a = 0;
            TopTeeth.color = color;
            BottomTeeth.color = color;
        }
        /// <summary>
        /// In networked sessions only the instance with authority runs bite logic, so a bite is not
        /// applied twice.
        /// </summary>
        protected override void FixedUpdate()
        {

            if (CustomNetworkManager.IsClient || CustomNetworkManager.IsServer)
            {
                if (!Thing.hasAuthority)
                {
                    return;
                }
            }

            base.FixedUpdate();

            var things = Thing._eater.thingsIn;

            SomethingIn = things.Count > 0;

            // The bite waits until the mouth has been open for half the minimal length divided by
            // attack speed; minimal length 1 at attack speed 2 gives 0.25. Damaged is checked only
            // here, so every eligible thing is bitten in the same step, and later steps bite
            // nothing until reset.
            if (_continue && !Damaged && _lenght >= _minimalLenght / 2f / Thing.AttackSpeed)
            {
                

                if (things.Count > 0)
                {
                    var otherSideDestroyed = false;
                    foreach (var other in things)
                    {
                        if (other == null)
                        {
                            otherSideDestroyed = true;
                            continue;
                            
                        }



                        if (Thing is RedCrab && other is RedCrab)
                        {//dont bite same crabs
                            continue;
                        }
                        if (Thing is GreenCrab && other is GreenCrab)
                        {//dont bite same crabs
                            continue;
                        }

                        if (Thing is EvilCrab && other is EvilCrab)
                        {//dont bite same crabs
                            continue;
                        }

                        if (other is Baby)
                        {
                            var baby = other as Baby;
                            if (baby.AdultFish.GetType() == Thing.GetType())
                            { //baby sharks (or babies) wont bite adult sharks (or adult babies)
                                continue;
                            }
                        }

                        if (Thing is Baby && other.GetType() == (Thing as Baby).AdultFish.GetType())
                        { //adult sharks (or adult babies) wont bite baby sharks (or babies)
                            continue;
                        }
 
                        if (other.GetType() == Thing.GetType())
                        {//dont bite same fish

                            continue;
                        }

                        if (Thing.rigidbody == null || damagedThings.Contains(other))
                        {
                            continue;
                        }

                        if (other.rigidbody == null)
                        {
                            continue;
                        }

                        // A failing bite is logged instead of thrown, so the remaining targets are
                        // still processed and the failed one is still marked as bitten.
                        try
                        {
                            if (CustomNetworkManager.IsClient || CustomNetworkManager.IsServer)
                            {
                                Thing.CallCmdEvent(Thing.GetComponent<UnityEngine.Networking.NetworkIdentity>(), other.GetComponent<UnityEngine.Networking.NetworkIdentity>(), ThingAction.Type.Bite);
                            }
                            else
                            {
                                Thing.AttemptToBite(other, Thing.rigidbody.velocity);
                            }

                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                        }
                        Damaged = true;
                        damagedThings.Add(other);

                    }

                    // Null entries are removed after the loop, because a list cannot change while
                    // it is being enumerated.
                    if (otherSideDestroyed)
                    {
                        Thing._eater.thingsIn.RemoveAll((thing) => thing == null);
                    }
                }

                // After a bite the mouth closes and the timer drops back to half the minimal
                // length.
                if (Damaged)
                {
                    Thing.OpenMouth = false;
                    _lenght = _minimalLenght / 2f;
                    Thing.MouthStrenght = 0;
                }
            }
        }

        /// <summary>
        /// Starting a bite makes every living thing the owner can see confront it.
        /// </summary>
        protected override void Setup()
        {
            base.Setup();           
            foreach(var thing in Thing.View.thingsIn)
            {
                var other = thing as LivingEntity;
        
                if(other != null)
                {
                    other.Confront(Thing);
                }              
            }
        }
        
        
        protected override void LateUpdate()
        {
            transform.rotation = Quaternion.Lerp(Thing.transform.rotation, Thing.TargetRotation, 0.25f);
            base.LateUpdate();

            // The mouth counts as open while its strength is below 0.5, so growing strength closes
            // it.
            Thing.OpenMouth = Thing.MouthStrenght < 0.5;

            var step = Time.deltaTime * Thing.AttackSpeed;
            // The Snap passive speeds the mouth up: a PassiveValue of 0.1 doubles the step.
            if (Thing.Passive is Snap)
            {
                step += Time.deltaTime * Thing.AttackSpeed * Thing.PassiveValue * 10;
            }

            // While open, Anger jumps by 0.5 (capped at 1) and Focus drains at 10 per second. Once
            // closing, the mouth moves at a fixed 1.8 per second.
            if (Thing.OpenMouth)
            {
                Progress += step;
                Thing.MouthStrenght += step;
                Thing.Anger = Mathf.Clamp01(Thing.Anger + 0.5f);
                Thing.Focus -= Time.deltaTime * 10;
            }
            else if (_continue)
            {
                Progress += Time.deltaTime * 1.8f;
                Thing.MouthStrenght += Time.deltaTime * 1.8f;
            }
            Thing.MouthStrenght = Mathf.Clamp01(Thing.MouthStrenght);


            var color = TopTeeth.color;
            // Teeth fade toward half alpha during the middle of the bite and toward zero near its
            // start and end. Having something in the mouth forces half alpha and removes the blue
            // channel.
            color.a = Mathf.Lerp(color.a, Progress > 0.95 || Progress < 0.05f ? 0 : 0.5f, Time.deltaTime * 3f);
            color.b = _somethingIn ? 0.0f : 1f;
            if (_somethingIn)
                color.a = 0.5f;
            TopTeeth.color = color;
            BottomTeeth.color = color;

        }

        protected override void OnDisable()
        {
            // The mouth strength is cleared so a disabled bite doesn't leave the mouth partly
            // closed.
            base.OnDisable();
            if (Thing != null)
                Thing.MouthStrenght = 0;
        }
    }
}
