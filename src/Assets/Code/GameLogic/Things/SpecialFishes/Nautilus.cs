/*
 * Nautilus fish that eases a swim blend value toward a speed-based target and uses it to drive the
 * idle and swim animations. It only accepts thrust below a speed cap, and that cap is higher when
 * sprinting. While escaping it fires its active ability once the cooldown is nearly over. Its
 * velocity is steered along its facing, or drawn slowly backward when its go vector points back.
 */
using System.Collections.Generic;
using Assets.Code.Things;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
	public class Nautilus : Fish
	{
		public SkinnedMeshRenderer Renderer;
		public List<Transform> Heads;
		private float _lastPassiveValue;

		protected override void Start()
		{
			base.Start();
			for (int i = 0; i < Heads.Count; i++)
			{
				// Limits the OpenMouth animation to the head bones, so it can play over the body
				// animations.
				Animation["OpenMouth"].AddMixingTransform(Heads[i]);
			}
			SwimAnimSpeedModifier = 0.19f;
		}

		protected override void UpdateSwimAnim()
		{
			// For example, with Magnitude 2 and MovemSpeed 2 the target is 0.25 + 2 / 2 / 2 =
			// 0.75; when not swimming it is 0.
			float target = IsSwimming ? 0.25f + Magnitude / MovemSpeed / MovemSpeed : 0;
			
			// Closes the gap to the target at a rate of five times per second, which smooths
			// sudden speed changes.
			SwimSpeed += (target - SwimSpeed) * Time.deltaTime * 5;
			Animation.Blend("Idle", 1 - SwimSpeed, 3);
			Animation.Blend("Swim", SwimSpeed, 3);
			// Sprinting adds 2 to the playback rate, and larger scales slow it by 1 + Scale / 3.
			Animation["Swim"].speed = (1 + SwimSpeed + (IsSprinting ? 2 : 0)) / (1 + Scale/3) * SwimAnimSpeedModifier;
		}

		protected override void Escape()
		{
			base.Escape();
			if (ActiveCooldown < 0.1f && Active != null)
			{
				Active.Activate(this);
			}
		}

		protected override void SetupDrag()
		{	
			GetComponent<Rigidbody>().drag = 0.09f * Fish.DragBoost;
			GetComponent<Rigidbody>().angularDrag = 0.09f * Fish.DragBoost;
		}

		protected override void OnAttemptToSwim()
		{
			// Thrust is allowed below 4 × MovemSpeed at normal pace, or below 7 × MovemSpeed when
			// sprinting and swimming at the same time; sprinting without swimming gives no thrust.
			if (Magnitude < MovemSpeed * 4 && !IsSprinting)
			{
				base.OnAttemptToSwim();
			}
			else if (Magnitude < MovemSpeed * 7 && IsSprinting && IsSwimming)
			{
				// A sprint stroke costs one unit of energy per second of fixed time.
				Energy -= Time.fixedDeltaTime;
				base.OnAttemptToSwim();
			}
		}

		protected override void RedirectVelocity()
		{
			if (GoVector.z < 0)
			{
				// When the go vector points back, velocity is blended toward the unit backward
				// vector, so reversing settles at about one unit per second.
				rigidbody.velocity = Vector3.Lerp(rigidbody.velocity, -transform.forward, Time.fixedDeltaTime);
			}
			else
			{
				// When moving forward, the current speed is kept but its direction is bent toward
				// the facing, at five times the reverse blend rate.
				rigidbody.velocity = Vector3.Lerp(rigidbody.velocity, transform.forward*rigidbody.velocity.magnitude ,Time.fixedDeltaTime * 5);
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
