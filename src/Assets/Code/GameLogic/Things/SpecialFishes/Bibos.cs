/*
 * A group predator whose eye whites redden with PassiveValue. Non-leaders steer toward Center()
 * when more than 2 units away, sprinting beyond 5. They also turn back when they sit behind the
 * leader along its forward axis. Robot-named instances drop mechanical meat. Eating occasionally
 * drops meat under a permanent leader and occasionally plays a random sound.
 */
using UnityEngine;
using UnityEngine.Networking;
using Random = UnityEngine.Random;
using Assets.Code.Things;
using Assets.Code.Things.Foods;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public class Bibos : Predator
    {
        protected override void StayWithGroup()
        {
            // Cohesion is suspended while killing or in the None state, so an attack is not
            // interrupted by regrouping.
            if (state == State.Killing || state == State.None)
                return;
            // With no leader there is no reference for the behind check below, so it returns
            // early.
            if (Group.Leader == this || Group.Leader == null )
                return;
            bool goBack = false;
            float distance = Vector3.Distance(Position, Center());

            if (distance > 2f)
            {
                goBack = true;
                IsSwimming = true;
                if (distance > 5f)
                    IsSprinting = true;
            }

            // The behind test uses the leader's own position and forward, not the group center.
            if (!goBack && Vector3.Distance(Position, Group.Leader.Position + Group.Leader.Forward) > Vector3.Distance(Position, Group.Leader.Position - Group.Leader.Forward))
                goBack = true;

            if (goBack)
            {
                // RotateTowards caps the correction at 30 degrees per call, so turns back are
                // gradual.
                TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(Center() + Group.Direction - Position), 30f);
            }
        }

        protected override void Update()
        {
            base.Update();
            for (int i = 0; i < _eyes.Count; i++)
            {
                // Lerp clamps PassiveValue to 0..1: 0 gives white, 1 gives red, and 0.5 a midway
                // pink.
                _eyes[i]._currentBlock.SetColor("_bielkoColor", Color.Lerp(Color.white, Color.red, PassiveValue));
            }
        }

        protected override string GetMeatName(float value, string level)
        {
            // The integer overload excludes the maximum, so the suffix is 3 or 4.
            if (name.StartsWith("Bibos-Robot"))
                return "MechanicMeat" + Random.Range(3, 5);
            return base.GetMeatName(value, level);
        }

        protected override void EatTarget()
        {
            // The integer roll gives 91..99, a 9% chance.
            if (Group != null && Group.PermanentLeader && TargetToEat is Meat && Random.Range(0, 100) > 90)
                StopHunting(TargetToEat);
            // The float roll above 97 gives about a 3% chance per call.
            if (Random.Range(0f, 100f) > 97f)
                DoRandomSound();
            base.EatTarget();
        }

        private void UNetVersion()
        {
        }

        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            return base.OnSerialize(writer, forceAll);
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            base.OnDeserialize(reader, initialState);
        }
    }
}
