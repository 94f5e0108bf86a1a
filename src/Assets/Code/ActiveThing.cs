/*
 * Base network behaviour for things in the world, tying size to mass, maximum health and food
 * value. Awake registers the thing with Map, and Start parents it under the map root, takes its
 * scale from the transform and fills its health. FixedUpdate refreshes the cached pose, tracks the
 * water flag, applies gravity above water and, once the thing is dead, drifts it and breaks it
 * into Food pickups. Bite, eat, punch and swing events go from a Command to a ClientRpc that calls
 * LivingEntity methods on every client. Remove unregisters the thing from Map and, except on
 * clients, ends a living entity's life and destroys the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Assets.Code.GameLogic.Things.Actions;
using Assets.Code.GameLogic.Things.Referencing;
using Assets.Code.GameLogic.Audio;
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.Maps;
using Assets.Code.Things;
using Random = UnityEngine.Random;

namespace Assets.Code
{
    public class ActiveThing : NetworkBehaviour
    {
        public enum MouthType
        {
            Teeth, Beak, Empty
        }

        public enum SkinType
        {
            Leather, Scale, Plate
        }

        public float MinSize = 0.2f;
        public float MaxSize = 1.33f;
        [Range(0.1f, 2)]
        public float HealthStat = 1f;
        public SkinType Skin;
        public List<ActiveThing> Bitten = new List<ActiveThing>();

        public Vector3 Position { get; set; }
        public Vector3 Rotation { get; set; }
        public Vector3 Forward { get; private set; }
        [HideInInspector]
        public Rigidbody rigidbody;

        [HideInInspector]
        public bool Dead;
        public bool CanBeEaten = true;
        public float EXTRAFOODVALUE = 1f;
        public bool IsSuperStatic;
        
        /// <summary>
        /// The callbacks fire only on a change: false to true raises OnExitWater and true to false
        /// raises OnEnterWater. The field is stored after them, so a handler reading this property
        /// still sees the old value.
        /// </summary>
        public bool IsAboveWaterLevel { get { return _isAboveWaterLevel; } set {
            if(value && !_isAboveWaterLevel && OnExitWater != null){
                OnExitWater();
            }
            else if(_isAboveWaterLevel && !value && OnEnterWater != null){
                OnEnterWater();
            }
            _isAboveWaterLevel = value;
        } }
        public float Health
        {
            get { return _health; }
            set
            {
                // Clamped to the range -50000 to MaxHealth. The first drop below zero sets Dead
                // and cuts the mass to a sixth, and Dead stops this from running again.
                _health = Mathf.Clamp(value, -50000, MaxHealth);
                if (!Dead && _health < 0)
                {
                    Dead = true;
                    if (rigidbody != null)
                    {
                        rigidbody.mass /= 6;
                    }
                    if (OnDeath != null)
                        OnDeath();
                }
            }
        }

        public float MaxHealth
        {
            // Computed from the current scale on each read, so growing raises the cap, but Health
            // is not refilled.
            get { return CalculateMaxHP(_scale, HealthStat); }
        }

        public Action<ActiveThing, float, LivingEntity.DamageType> OnDealDamage;
        public Action<ActiveThing, float, LivingEntity.DamageType> BeforeDealDamage;
        public event Action<float> OnGrow;
        public event Action<float> OnScale;
        public event Action<float, ActiveThing, LivingEntity.DamageType> OnTakeDamage;

        /// <summary>
        /// Static, so every thing shares one water height.
        /// </summary>
        public static float WaterLevel = -500;
        public Action OnEnterWater;
        public Action OnExitWater;
        public Action OnDeath;
        public Action<List<Food>> OnDestroyToFood;

        public LivingEntity LastDamage;


        public static float CalculateMaxHP(float scale, float healthStat)
        {
            // Grows with the square of scale: scale 1 and stat 1 give .12 + .5 = .62, and scale 2
            // gives .12 + 2 = 2.12.
            return (.12f + (scale * scale) * .5f) * healthStat;
        }

        protected float _defaultDrag;

        public virtual float Scale
        {
            get { return _scale; }
            set
            {
                // Changes smaller than the tolerance are ignored, so nothing fires and no mass or
                // transform work is done. Scale is clamped to the range .1 to 50, and mass is
                // scale squared, divided by 20 for Food: scale 2 gives mass 4, or .2 for Food.
                if (Mathf.Abs(_scale - value) > .0000001f)
                {
                    _scale = Mathf.Clamp(value, .1f, 50f);
                    if (OnScale != null)
                        OnScale(_scale);
                    if (rigidbody == null) rigidbody = GetComponent<Rigidbody>();
                    if (rigidbody != null)
                        rigidbody.mass = (_scale * _scale) / (this is Food ? 20 : 1);
                    transform.localScale = new Vector3(_scale, _scale, _scale);
                }
            }
        }

        public MapQuadTree Branch { get; set; }
        public bool Invisible;
        protected float _scale = 1f;
        private float _health = 1f;
        public int ID = -1;

        private bool _isAboveWaterLevel;
        private Coroutine ScaleCoroutine;

        private ResourceReference _refe;
        private bool _brokenIntoMeat;

        protected virtual void Awake()
        {
            Position = transform.position;
            Rotation = transform.localRotation.eulerAngles;
            Refe = GetComponent<ResourceReference>();
            CanBeEaten = true;
            Map.Instance.Add(this);
        }

        protected virtual void Start()
        {
            transform.parent = Map.Instance.Root.transform;
            rigidbody = GetComponent<Rigidbody>();
            // Setting _scale first makes the Scale setter see no difference and skip, so OnScale
            // does not fire and the 0.1 to 50 clamp is not applied. The mass must therefore be set
            // explicitly below.
            _scale = transform.localScale.x;
            Scale = transform.localScale.x;
            // Must come after the scale is known, since MaxHealth depends on it.
            Health = MaxHealth;
            if (rigidbody != null)
            {
                rigidbody.mass = (Scale*Scale) / (this is Food ? 20 : 1);
            }
            gameObject.layer = 10;
        }

        public ResourceReference Refe
        {
            get
            {
                // Fetched lazily, in case Refe is read before Awake or has been cleared.
                if(_refe == null)
                {
                    _refe = this.GetComponent<ResourceReference>();
                }
                return _refe;
            }
            set
            {
                _refe = value;
            }
        }

        protected virtual void FixedUpdate()
        {
            if (GetComponent<NetworkIdentity>() == null)
            {
                gameObject.AddComponent<NetworkIdentity>();
            }
            Position = transform.position;

            if (CustomNetworkManager.IsClient || CustomNetworkManager.IsServer)
            {
                // In a networked session only the peer with authority simulates. Others keep
                // Position updated but skip rotation, forward, water and physics.
                if(!this.hasAuthority) return;
            }

            
            RecalculatePositionUpdate();
            //If there is no rigidbody, stop here
            if (rigidbody == null)
            {
                return;
            }
            // The surface test uses a third of the scale above the pivot. With scale 3 and y at
            // -500.5, -500.5 + 1 is -499.5, which is above -500, so the thing counts as above
            // water.
            IsAboveWaterLevel = Position.y + Scale / 3 > WaterLevel;

            ApplyGravity();

            if (Dead)
            {
                // Dead Food skips drifting and breaking, so it stays a pickup.
                if (this is Food)
                {
                    return;
                }
                if (this is GameLogic.Things.Crabs.Crab)
                {
                    // Dead crabs sink, while other corpses float up by .25 per second of velocity
                    // gained.
                    rigidbody.AddForce(Vector3.down, ForceMode.Acceleration);
                }
                else
                {
                
                   
                    rigidbody.velocity += Vector3.up*Time.deltaTime * 0.25f;
                }
                // A corpse breaks once it is damaged past 1.3 times its cap or it surfaces. With
                // scale 1 the cap is .62, so health must fall below -.806.
                if (_health < -MaxHealth*1.3f || IsAboveWaterLevel)
                {
                    if (CustomNetworkManager.IsClient)
                    {
                        // A client asks the server to do the break through the Command.
                        CallCmdBreakIntoMeat();
                    }
                    else
                    {
                        BreakIntoMeat();
                    }
                }
            }

        }

        [Command]
        void CmdBreakIntoMeat()
        {
            BreakIntoMeat();
        }
        void CallCmdBreakIntoMeat() { CmdBreakIntoMeat(); }

        public virtual void BreakIntoMeat()
        {
            // Once only: the thing is destroyed at the end of the frame, and more fixed steps or
            // commands may come before that.
            if (_brokenIntoMeat)
                return;
            _brokenIntoMeat = true;
            if (Gameplay.Instance.GameMode == Gameplay.Mode.Halloween)
            {
                Remove();
                return;
            }
            // The total food value is spent as meat pieces, each one subtracting its own
            // BonusValue until less than .01 is left.
            var total = GetExpValue();
            var foods = new List<Food>();
            // The sound is louder and carries farther for bigger things: scale 1 gives volume 1.5
            // and a max distance of 11.
            var audio = Audiomanager.Instance.PlaySoundEffect("Breaking_Meat", Position, 0.5f + Scale, false);
            audio.maxDistance = 6 + Scale * 5;
            while (total > 0.01)
            {
                var level = GetMeatName(total, "Meat4");

                // Each piece spawns along the forward axis, within plus or minus Scale of the
                // centre.
                var newFood = (GameObject.Instantiate(Resources.Load("Food/Meat/" + level), transform.position + Forward * Random.Range(-Scale, Scale), Quaternion.identity) as GameObject).GetComponent<Food>();
                total -= newFood.BonusValue;
                foods.Add(newFood);
                if (CustomNetworkManager.IsServer)
                {
                    // On the server, each piece is spawned with authority given to the local
                    // client connection.
                    NetworkServer.SpawnWithClientAuthority(newFood.gameObject,
                        CustomNetworkManager.Instance.ServerToLocalClientConnection);
                }
            }
            if (OnDestroyToFood != null)
                OnDestroyToFood(foods);
            Remove();
        }

        protected virtual string GetMeatName(float value, string level)
        {
            // Picks the largest piece the remaining value passes. A value of 12.5 gives Meat2
            // (over 8, not over 25), and 5 or less keeps the passed default.
            if (value > 5f)
                level = "Meat3";
            if (value > 8f)
                level = "Meat2";
            if (value > 25)
                level = "Meat1";
            if (value > 70)
                level = "BigMeat";
            return level;
        }

        public virtual float GetExpValue()
        {
            float difficultyFactor = 1f * EXTRAFOODVALUE;
            if (Gameplay.Instance.Difficulty == Gameplay.Difficult.Normal)
            {
                difficultyFactor += 0.25f;
            }
            if (Gameplay.Instance.Difficulty == Gameplay.Difficult.Hard)
            {
                difficultyFactor += 0.5f;
            }


            // The value is scale squared, times scale clamped to the range .2 to 2.5, times 10 and
            // the difficulty factor. Scale 1 on Normal gives 1 * 1 * 10 * 1.25 = 12.5, and Hard
            // would give 15.
            return Scale*Scale*Mathf.Clamp(Scale, .2f, 2.5f)*10 * difficultyFactor;
        }

        protected virtual void ApplyGravity()
        {
            if (IsAboveWaterLevel && rigidbody != null)
            {
                // A velocity change does not depend on mass, so every thing above water loses
                // 1/4.5 of upward speed per fixed step.
                rigidbody.AddForce(Vector3.down / 4.5f, ForceMode.VelocityChange);
            }
        }

        protected virtual void RecalculatePositionUpdate()
        {
            Position = transform.position;

            Rotation = transform.eulerAngles;
            Forward = transform.forward;
        }

        protected virtual void Update() { }

        protected virtual void LateUpdate() { }

        public virtual void Grow(float amount)
        {
            // OnGrow reports the requested amount even when clamping or the tolerance changed
            // Scale by less or not at all.
            Scale = _scale + amount;
            if (OnGrow != null)
                OnGrow(amount);
        }

        public virtual void TakeDamage(float damage, LivingEntity attacker, LivingEntity.DamageType damageType = LivingEntity.DamageType.Normal)
        {
            
            LastDamage = attacker;
            // Damage is clamped to the range 0 to twice MaxHealth, so negative damage cannot heal.
            // With scale 1, damage 5 becomes 1.24.
            damage = Mathf.Clamp(damage, 0, MaxHealth * 2);
            Health -= damage;
            if (OnTakeDamage != null)
                OnTakeDamage(damage, attacker, damageType);
        }

        public void DestroySelf(float time){
            // The coroutine runs on Map, so it keeps going even if this object is disabled. The
            // null check covers a thing destroyed before the delay ends.
            Map.Instance.StartCoroutine( DestroyAfter(this, time));
        }
        private static IEnumerator DestroyAfter(ActiveThing thing, float time){
            yield return new WaitForSeconds(time);
            if(thing != null)
                thing.Remove();
        }

        [Command(channel = 1)]
        public void CmdEvent(NetworkIdentity caster, NetworkIdentity target, ThingAction.Type type)
        {
            // Either identity may be gone by the time the command arrives, so the event is
            // dropped.
            if (caster == null || target == null) return;
            CallRpcEvent(caster, target, type);
        }
        public void CallCmdEvent(NetworkIdentity caster, NetworkIdentity target, ThingAction.Type type) { CmdEvent(caster, target, type); }
        void CallRpcEvent(NetworkIdentity caster, NetworkIdentity target, ThingAction.Type type) { RpcEvent(caster, target, type); }

        [ClientRpc (channel = 1)]
        void RpcEvent(NetworkIdentity caster, NetworkIdentity target, ThingAction.Type type)
        {
            if (caster == null || target == null) return;
            // Swing and Punch both call AttemptToPunch, each with a zero vector.
            if (type == ThingAction.Type.Bite)
            {
                caster.GetComponent<LivingEntity>().AttemptToBite(target.GetComponent<ActiveThing>(), Vector3.zero);
            }
            if (type == ThingAction.Type.Eat)
            {
                caster.GetComponent<LivingEntity>().AttepmtToEat(target.GetComponent<ActiveThing>());
           
            }
            if (type == ThingAction.Type.Punch)
            {
                caster.GetComponent<LivingEntity>().AttemptToPunch(target.GetComponent<ActiveThing>(), Vector3.zero);
            }
            if (type == ThingAction.Type.Swing)
            {
                caster.GetComponent<LivingEntity>().AttemptToPunch(target.GetComponent<ActiveThing>(), Vector3.zero);
            }
        }

        public void Remove()
        {
            // Only things that have an ID are unregistered from Map.
            if (ID != -1)
                Map.Instance.Remove(this);

            // Clients stop after unregistering and leave death handling and destroying to the
            // server.
            if (CustomNetworkManager.IsClient) return;
            LivingEntity entity = this as LivingEntity;
            if (entity != null && !entity.Dead)
            {
                entity.Dead = true;
                if (entity.OnDeath != null)
                    entity.OnDeath();
            }
            if (gameObject != null)
                Destroy(gameObject);
        }

        protected virtual void OnDestroy()
        {
            // Only in play mode does destroying the object also unregister it from Map and run the
            // death step.
            if (Application.isPlaying)
            {
                Remove();
            }
        }
    }
}
