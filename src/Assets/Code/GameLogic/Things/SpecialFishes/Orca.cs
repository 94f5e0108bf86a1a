/*
 * Orca predator limited to one egg. It adds two random steering nudges to the base wandering: when
 * its oxygen is below 0.3 it may point nearly straight up, and below a depth of 10 it may pitch,
 * yaw and drift back toward home.
 */
using Assets.Code.GameLogic.Audio;
using Assets.Code.Generic;
using Assets.Code.UI;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
	public class Orca : Predator
	{
		public override int MaxEggs
		{
			get
			{
				return 1;
			}
		}

		public AirBreathing breathing;

		protected override void Start()
		{
			base.Start();
			// Read from the same game object in Start; RandomMovement relies on it for the oxygen
			// check.
			breathing = GetComponent<AirBreathing>();
		}

		protected override void RandomMovement(float ACTION = 1f)
		{
			base.RandomMovement(ACTION);
			if (Chance(10f))
			{
		
				Vector3 rot = TargetRotation.eulerAngles;
				if (breathing.Oxygen < 0.3f)
				{
					// A pitch of -80 degrees faces nearly straight up; yaw is kept and roll is
					// cleared.
					TargetRotation = Quaternion.Euler(-80, rot.y, 0);
				}
			}
			if (Chance(30f))
			{
				Vector3 rot = TargetRotation.eulerAngles;
				if (Position.y < -10)
				{
					// The random pitch change runs from -25 to +2, so it mostly tilts upward. The
					// result is blended toward Home with weight 0.3 - RoamStrenght, then applied
					// halfway.
					TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.Lerp(Quaternion.Euler(new Vector3(rot.x + Random.Range(-25f, 2f), rot.y + Random.Range(-30f, 30f), rot.z)), Quaternion.LookRotation(Home - Position + Vector3.forward), 0.3f - RoamStrenght), 0.5f);
				}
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
