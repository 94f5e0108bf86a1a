/*
 * Piranha predator that doubles the base turn speeds and targets any Meat it confronts. A member
 * that is not the group leader drops prey lying more than 5 units from the group centre. Followers
 * steer toward a point one Direction step ahead of the centre.
 */
using Assets.Code.Things.Foods;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
	public class Piranha : Predator
	{
		protected override void SetTurnSpeeds(out float min, out float max)
		{
			base.SetTurnSpeeds(out min, out max);
			// Both limits are doubled, so a base range of 30 to 60 becomes 60 to 120.
			min = min * 2;
			max = max * 2;
		}

		public override void Confront(ActiveThing other)
		{
			base.Confront(other);
			if (other is Meat)
			{
				TargetToEat = other;
			}
		}

		protected override void EatTarget()
		{
			// The group leader is exempt from this check, so it can chase prey away from the
			// group.
			if (Group != null && Group.Leader != this && Vector3.Distance(TargetToEat.Position, Group.Center) > 5)
			{
				StopHunting(TargetToEat);
			}
			base.EatTarget();
		}

		protected override void StayWithGroup()
		{
			if (Group.Leader == this)
			{
				return;
			}

			bool notAtGroup = false;

			if (Vector3.Distance(Position, Group.Center) > 1)
			{
				notAtGroup = true;
				IsSwimming = true;
			}

			// Even when near the centre, a follower is treated as out of place if the point behind
			// the centre is closer to it than the point ahead.
			if (!notAtGroup && Vector3.Distance(Position, Group.Center + Group.Direction) > Vector3.Distance(Position, Group.Center - Group.Direction))
			{
				notAtGroup = true;
			}

			if (notAtGroup)
			{
				// Turns by at most 15 degrees per call toward the point ahead of the group.
				TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(Group.Center + Group.Direction - Position), 15);
			}
		}

		#region UNetVersion

		private void UNetVersion() {}

		public override bool OnSerialize(NetworkWriter writer, bool forceAll) {
			return base.OnSerialize(writer, forceAll);
		}

		public override void OnDeserialize(NetworkReader reader, bool initialState) {
			base.OnDeserialize(reader, initialState);
		}

		#endregion
	}
}
