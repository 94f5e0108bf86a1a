/*
 * Mosasaurus boss behaviour built on MarineLizard. While it sprints with energy above 0.1, it
 * tilts toward a dive, halves its sail drag, speeds up the tail swim and plays the sprint
 * animation; otherwise it puts the sail drag back to the captured value. LateUpdate banks the body
 * into turns and swings the left and right flipper bones in opposite directions from a smoothed
 * yaw. On death it grants an achievement if the player's entity dealt the last damage, the scene
 * is "Great map" and the application is not quitting.
 */
using Assets.Code.GameLogic.Audio;
using Assets.Code.GameLogic.Things.Extensions;
using Assets.Code.Generic;
using Assets.Code.GameLogic.Things.SpecialFishes;
using Assets.Code.Things;
using Assets.Code.UI;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
	public class Mosasaurus : MarineLizard
	{
		public AutoTailSwim tailSwim;
		public Transform[] LeftFlipper;
		public Transform[] RightFlipper;

		private static Mosasaurus TheBoss;
		/// <summary>
		/// Static so that OnApplicationQuit can set it and the death handler can read it; deaths
		/// raised while the application is quitting then do not count toward the achievement.
		/// </summary>
		static bool isShuttingDown;
		float sailDrag = -1;

		/// <summary>
		/// Smoothed yaw for the flippers, kept between frames so the flipper swing eases toward
		/// each new turn angle instead of jumping.
		/// </summary>
		Quaternion Rot = Quaternion.identity;

		protected override void Start()
		{
			base.Start();
			TheBoss = this;
			// Subscribed once in Start; the achievement is checked first so it is never granted
			// twice.
			OnDeath += () =>
			{
				Debug.Log("AAAAAAAA - " + LastDamage + " " + LoadingScreen.SceneName + " " + isShuttingDown);
				if (LoadingScreen.SceneName != "Great map" || isShuttingDown)
					return;
				if (PlayerController.Instance != null && PlayerController.Instance.CurrentLivingEntity != null && LastDamage == PlayerController.Instance.CurrentLivingEntity)
				{
					if (!SteamStatsAndAchievements.IsAchieved(SteamStatsAndAchievements.Achievement.ACH_MOSA))
					{
						SteamStatsAndAchievements.Achieve(SteamStatsAndAchievements.Achievement.ACH_MOSA);
					}
				}
			};
		}
		private void OnApplicationQuit()
		{
			isShuttingDown = true;
		}

		protected override void RotateToTargetFree()
		{
			if (IsSwimming && IsSprinting && Energy > 0.1f)
			{
				// Turns the target 10 degrees per second toward forward plus straight down, which
				// is 45 degrees below a level heading, so a sustained sprint becomes a dive.
				this.TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(Forward + Vector3.down, Vector3.up), 10 * Time.deltaTime);
				if (Sail)
				{
					// sailDrag starts at -1 so the sail's own drag is captured once, before it is
					// first changed.
					if (sailDrag < 0)
					{
						sailDrag = Sail.Drag;
					}
					Sail.Drag = sailDrag / 2;
				}
				this.tailSwim.progress += Time.deltaTime * 3f;
				base.RotateToTargetFree();
			}
			else
			{
				if (Sail)
				{
					if (sailDrag < 0)
					{
						sailDrag = Sail.Drag;
					}
					// Outside a sprint, the full captured drag is written back, undoing the
					// halving applied in the sprint branch.
					Sail.Drag = sailDrag;
				}
				base.RotateToTargetFree();
			}
		}

		protected override void _doMovement()
		{
			// The sprint factor 1.5 * Energy + 0.3 gives 1.8 at Energy 1, six times the 0.3 cruise
			// factor, and falls to the cruise value as Energy reaches 0.
			float force = Fish.DragBoost * Fish.GlobalFishSpeed * CurrentSpeed * (IsSprinting ? 1.5f * Energy + 0.3f : 0.3f) * TotalSpeedModfier;
			if (IsSprinting)
				Energy -= 0.3f * FixedDeltaTime();
			// VelocityChange ignores the rigidbody's mass, and Slow scales the push linearly, so
			// Slow = 1 stops all thrust.
			rigidbody.AddRelativeForce((GoVector) * force * FixedDeltaTime() * 500 * (1 - Slow), ForceMode.VelocityChange);
		}

		protected override void UpdateSwimAnim()
		{
			base.UpdateSwimAnim();
			if (IsSwimming && IsSprinting && Energy > 0.1f)
			{
				// Swim is weighted to 0 so that SwimSprint replaces the base swim blend rather
				// than mixing with it.
				Animation.Blend("Swim", 0f);
				Animation.Blend("SwimSprint", 1f);
			}
			else
			{
				Animation.Blend("SwimSprint", 0f);
			}
		}

		protected override void LateUpdate()
		{
			base.LateUpdate();
			if (Dead)
			{
				return;
			}

			Vector3 TargetRotationAngle = this.TargetRotation.eulerAngles;
			Vector3 FromForward = this.transform.forward;
			Vector3 ToForward = TargetRotation * Vector3.forward;
			// The unsigned angle between the current facing and the target facing gets its sign
			// from the cross product's y: turning right gives a positive angle, turning left a
			// negative one.
			float Angle = Vector3.Angle(FromForward, ToForward);
			Vector3 axis = Vector3.Cross(FromForward, ToForward);
			if (axis.y < 0)
			{
				Angle = -Angle;
			}
			// Rolls opposite to the signed turn. For example, a 30 degree right turn targets a z
			// of -30, which the next line approaches at a rate of deltaTime per frame.
			TargetRotationAngle.z = -Angle;
			TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.Euler(TargetRotationAngle), Time.deltaTime);
			float offTarget = Quaternion.Angle(this.TargetRotation, this.transform.rotation);
			// Keeps the target within 150 degrees of the actual rotation. At 170 degrees off, the
			// target is pulled back by 20 degrees.
			if (offTarget > 150f)
			{
				this.TargetRotation = Quaternion.RotateTowards(this.TargetRotation, this.transform.rotation, offTarget - 150f);
			}

			Quaternion targetRot = Quaternion.AngleAxis(Angle, Vector3.up);
			// Lerp eases the yaw in proportion to the remaining gap, and RotateTowards adds up to
			// 30 degrees per second on top, so small gaps still close.
			Rot = Quaternion.Lerp(Rot, targetRot, Time.deltaTime / 3f);
			Rot = Quaternion.RotateTowards(Rot, targetRot, Time.deltaTime * 30);

			for (int i = 0; i < LeftFlipper.Length; i++)
			{
				LeftFlipper[i].localEulerAngles += Rot.eulerAngles;
			}
			for (int i = 0; i < RightFlipper.Length; i++)
			{
				// The right side gets the inverse rotation, so the two sides swing in mirror
				// directions.
				RightFlipper[i].localEulerAngles += Quaternion.Inverse(Rot).eulerAngles;
			}
		}

		public override bool IsBoss
		{
			get
			{
				return true;
			}
		}

		protected override void DoRandomSound()
		{
			// No random sounds play while this entity is the local player's own.
			if (IsMyPlayer)
				return;
			if (RandomSound.Count > 0)
			{
				string name = RandomSound[Random.Range(0, RandomSound.Count)].name;
				var inst = Audiomanager.Instance.PlaySoundEffect(name, this.Position, Random.Range(0.5f, 1f), false);
				inst.Pitch = Random.Range(0.75f, 1f);
				// Hearing range grows with size: at Scale 2 it reaches 5 + 20 = 25.
				inst.maxDistance = 5 + 10 * Scale;
				// Volume is a random 0.5 to 1, plus half the current Anger.
				inst.volume = Random.Range(0.5f, 1) + Anger * 0.5f;
				// Parented at zero offset so the sound follows the body as it moves.
				inst.transform.parent = transform;
				inst.transform.localPosition = Vector3.zero;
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
