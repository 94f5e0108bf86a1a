/*
 * Pliosaurus predator driven by two flipper animations on separate layers, each limited to one
 * side's flipper bones. Each frame their times are wrapped and drawn toward each other, their
 * weight grows with speed and turning, and their speed differs by turn direction. The same signed
 * turn angle banks the target rotation. OnAttemptToSwim derives CurrentSpeed from the two stroke
 * phases, so thrust pulses with the strokes. While its joint holds a body, LateUpdate opens the
 * jaw and tilts the head further for larger held bodies.
 */
using Assets.Code.Things;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
	public class Pliosaurus : Predator
	{
		public Transform[] flipersR;
		public Transform[] flipersL;

		protected override void Start()
		{
			base.Start();
			// Separate layers let both side animations play at once over Idle without replacing
			// each other.
			Animation["SwimRight"].layer = 3;
			Animation["SwimLeft"].layer = 4;
			for (int i = 0; i < flipersR.Length; i++)
			{
				Animation["SwimRight"].AddMixingTransform(flipersR[i], true);
			}
			for (int i = 0; i < flipersL.Length; i++)
			{
				Animation["SwimLeft"].AddMixingTransform(flipersL[i], true);
			}
		}

		protected override void UpdateSwimAnim()
		{
			if (IsNerfed && NerfTime())
			{
			    // While a nerf is in effect, swimming is cancelled before the blends are computed.
			    IsSwimming = false;
			}
		    Vector3 angles = this.TargetRotation.eulerAngles;
			Vector3 FromForward = this.transform.forward;
			Vector3 ToForward = TargetRotation * Vector3.forward;
			float Angle = Vector3.Angle(FromForward, ToForward);
			Vector3 axis = Vector3.Cross(FromForward, ToForward);
			if (axis.y < 0)
			{
				Angle = -Angle;
			}

			// For example, Magnitude 3 while sprinting gives 1 + 3 = 4; a still, non-swimming body
			// gives -0.1, which fades the strokes out.
			float strokeSpeed = ((Magnitude / 3) + ((IsSwimming ? 1 * (IsSprinting ? 3 : 1) : -0.1f)));
			float rightTurn = -Angle / 90;
			float leftTurn = Angle / 90;

			// Wrapping to one cycle keeps the two times comparable before they are drawn together.
			Animation["SwimRight"].time = Animation["SwimRight"].time % Animation["SwimRight"].length;
			Animation["SwimLeft"].time = Animation["SwimLeft"].time % Animation["SwimLeft"].length;

			// Each side drifts toward the other by half a second per second, which keeps the
			// strokes roughly in phase.
			Animation["SwimRight"].time = Mathf.MoveTowards(Animation["SwimRight"].time, Animation["SwimLeft"].time, Time.deltaTime / 2);
			Animation["SwimLeft"].time = Mathf.MoveTowards(Animation["SwimLeft"].time, Animation["SwimRight"].time, Time.deltaTime / 2);

			Animation.Blend("Idle", 1);
			// Blend fade time scales with size, and is shorter while swimming: 0.6 × Scale instead
			// of 2 × Scale.
			Animation.Blend("SwimRight", Mathf.Abs(Angle / 90) + strokeSpeed, (IsSwimming ? 0.3f : 1) * 2 * Scale);
			Animation.Blend("SwimLeft", Mathf.Abs(Angle / 90) + strokeSpeed, (IsSwimming ? 0.3f : 1) * 2 * Scale);
			angles.z = -Angle;

			TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.Euler(angles), Time.deltaTime);
			float offTarget = Quaternion.Angle(this.TargetRotation, transform.rotation);
			if (offTarget > 150f)
				this.TargetRotation = Quaternion.RotateTowards(this.TargetRotation, transform.rotation, offTarget - 150f);

			// For a 45 degree right turn with strokeSpeed 1 and Scale 1, the right side plays at
			// (-1 + 1) × 3 = 0 and the left at (1 + 1) × 3 = 6, so the left flipper beats while
			// the right one holds.
			Animation["SwimRight"].speed = (rightTurn * 2 + strokeSpeed) * 3 / Scale;
			Animation["SwimLeft"].speed = (leftTurn * 2 + strokeSpeed) * 3 / Scale;
		}

		protected override void OnAttemptToSwim()
		{
			// Each side adds |cos(2π × (0.785 + phase))|, a value from 0 to 1. The sum, 0 to 2, is
			// squared, so CurrentSpeed ranges from 0 to 4 × MovemSpeed.
			float stroke = Mathf.Abs(Mathf.Cos((45f * Mathf.Deg2Rad + Animation["SwimRight"].time / Animation["SwimRight"].length) * Mathf.PI * 2));
			stroke += Mathf.Abs(Mathf.Cos((45f * Mathf.Deg2Rad + Animation["SwimLeft"].time / Animation["SwimLeft"].length) * Mathf.PI * 2));
			CurrentSpeed = MovemSpeed * (stroke * stroke);
			base.OnAttemptToSwim();
		}

		protected override void _doMovement()
		{
			float force = Fish.DragBoost * Fish.GlobalFishSpeed * CurrentSpeed * (IsSprinting ? 0.6f * Energy + 0.3f : 0.3f) * TotalSpeedModfier;
			if (IsSprinting)
				Energy -= 0.3f * FixedDeltaTime() * CurrentSpeed;
			// Acceleration mode ignores mass; Slow = 1 cancels all thrust.
			rigidbody.AddRelativeForce((GoVector) * force * FixedDeltaTime() * 10000 * (1 - Slow), ForceMode.Acceleration);
		}

		protected override void LateUpdate()
		{
			if (_joint != null && _joint.connectedBody != null)
			{
				if (_jaw != null)
				{
					// The blend factor runs from 0.3 to 0.8 as the held body's x scale exceeds its
					// own _scale. A difference of 0.4 gives 0.5 per frame toward a 60 degree open
					// jaw.
					_jaw.transform.localRotation = Quaternion.Lerp(_jaw.transform.localRotation, Quaternion.Euler(new Vector3(0, 60, 0)), 0.3f + 0.5f * Mathf.Clamp01(_joint.connectedBody.transform.localScale.x - _scale));
				}
				if (_head != null)
				{
					_head.transform.localRotation = Quaternion.Lerp(_head.transform.localRotation, Quaternion.Euler(new Vector3(0, -9, 0)), 0.25f + 0.3f * Mathf.Clamp01(_joint.connectedBody.transform.localScale.x - _scale));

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
