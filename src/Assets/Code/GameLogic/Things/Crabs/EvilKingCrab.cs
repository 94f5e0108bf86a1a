/*
 * A boss crab that keeps to its spawn point and gathers EvilCrabs around it. Awake stores the
 * start position as Home, and each physics step turns the heading up to 2 degrees toward Home.
 * Confront recruits ungrouped EvilCrabs into a group this king leads permanently. Its rally turns
 * every eligible member on an attacker regardless of distance, and on death its scepter becomes a
 * loose physics object.
 */
using System;
using Assets.Code.GameLogic.Things.Group;
using Assets.Code.Things;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Code.GameLogic.Things.Crabs
{
    public class EvilKingCrab : EvilCrab
    {
        public KingScepter scepter;

        protected override void Awake()
        {
            base.Awake();
            Home = transform.position;
        }
        
        /// <summary>
        /// Crab's DealDamage already calls HelpFriendsPls through this class's override, so each
        /// hit runs the rally twice; TakeDamage does the same.
        /// </summary>
        public override void DealDamage(ActiveThing thing, float damage, DamageType type)
        {
            base.DealDamage(thing, damage, type);

            HelpFriendsPls(thing);
        }

        public override void TakeDamage(float damage, LivingEntity Attacker, DamageType type)
        {
            base.TakeDamage(damage, Attacker, type);

            HelpFriendsPls(Attacker);
        }

        /// <summary>
        /// Unlike Crab's version, there is no 3 unit distance check. Every member that is not null,
        /// not under outside control and not killing a non-Food target is sent after the attacker,
        /// and boss attackers are ignored.
        /// </summary>
        protected override void HelpFriendsPls(ActiveThing Attacker)
        {
            if (Group != null)
            {
                if (Attacker is LivingEntity && (Attacker as LivingEntity).IsBoss) return;
                foreach (LivingEntity friend in Group.LivingEntityes)
                {
                    if (friend == null ||
                        (friend.state == State.Killing && !(friend.TargetToEat is Food)) || friend.IsContolledExternaly) continue;
                    friend.state = State.Killing;
                    friend.TargetToEat = Attacker;
                }
            }
        }

        protected override void Start()
        {
            base.Start();
            // The death handler adds a Rigidbody, enables the scepter, moves it under the crab's
            // parent and turns on its collider, leaving it free for a GreenKingCrab to take.
            OnDeath += () =>
            {
                scepter.gameObject.AddComponent<Rigidbody>();
                scepter.enabled = true;
                scepter.transform.parent = transform.parent;
                scepter.GetComponent<Rigidbody>().isKinematic = false;
                scepter.GetComponent<Collider>().enabled = true;
            };
        }

        protected override void EatTarget()
        {
            base.EatTarget();
            // Chasing another crab draws the whole group in.
            if (TargetToEat is Crab)
            {
                HelpFriendsPls(TargetToEat);
            }
        }

        public override bool IsBoss
        {
            get { return true; }
        }

        /// <summary>
        /// Left empty, so the king never steers toward its group center.
        /// </summary>
        protected override void StayWithGroup()
        {
        }

        protected override void FixedUpdate()
        {
            base.FixedUpdate();
            // In a networked session only the authority runs the rest, including the turn toward
            // Home; offline it always runs.
            if (CustomNetworkManager.IsClient || CustomNetworkManager.IsServer)
            {
                if (!hasAuthority) return;
            }

            if (!Dead)
            {
                // Roughly a 1% chance per physics step to call Active.Activate, only while the
                // group is missing or has fewer than 20 members.
                if (UnityEngine.Random.Range(0f, 100f) > 99f)
                {
					if (Group == null || Group.LivingEntityes.Count < 20)
					{
                    	Active.Activate(this);
					}
                }
            }

            TargetRotation = Quaternion.RotateTowards(TargetRotation,
                Quaternion.LookRotation(Home - Position, transform.up), 2);
        }

        public override void Confront(ActiveThing other)
        {
            base.Confront(other);
            if (other is EvilCrab)
            {
                EvilCrab evilCrab = other as EvilCrab;
                if (evilCrab.Group == null)
                {
                    if (Group == null)
                    {
                        // If neither crab is grouped, they form a new group with this king as
                        // permanent leader and density intensity 0.065. A grouped king adds the
                        // newcomer instead, and crabs already in a group are left alone.
                        LivingEntityGroup.CreateGroup(evilCrab, this);
                        Group.PermanentLeader = true;
                        Group.DensityIntensity = 0.065f;
                        Group.Leader = this;
                    }
                    else
                    {
                        Group.AddLivingEntity(evilCrab);
                    }
                }
            }
        }
        
#region Unity calls
        void UNetVersion()
        {
            // 0 bytes
        }

        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            return base.OnSerialize(writer, forceAll);
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            base.OnDeserialize(reader, initialState);
        }
        #endregion
    }
}
