/*
 * A schooling fish whose non-leaders drift back toward the group. Beyond 1 unit from the center,
 * or when on the trailing side, it swims and, with 30% chance, turns up to 120 degrees toward a
 * point one Direction ahead of the center. Confront is a plain pass-through.
 */
using UnityEngine;
using UnityEngine.Networking;
using Random = UnityEngine.Random;

namespace Assets.Code.Things.SpecialFishes
{
    public class Blue : Fish
    {
        public override void Confront(ActiveThing other)
        {
            base.Confront(other);
        }

        protected override void StayWithGroup()
        {
            // The leader never corrects itself, and the None state is left alone. Group is assumed
            // to be set.
            if (Group.Leader == this || state == State.None)
                return;
            bool goBack = false;
            float distance = Vector3.Distance(Position, Group.Center);

            if (distance > 1f)
            {
                goBack = true;
                // Unlike the predators, a straggler here swims but never sprints back.
                IsSwimming = true;
            }

            if (!goBack && Vector3.Distance(Position, Group.Center + Group.Direction) > Vector3.Distance(Position, Group.Center - Group.Direction))
                goBack = true;

            if (goBack && Chance(30f))
            {
                // With a 120-degree cap, most corrections complete in a single turn.
                TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(Group.Center + Group.Direction - Position), 120f);
            }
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
