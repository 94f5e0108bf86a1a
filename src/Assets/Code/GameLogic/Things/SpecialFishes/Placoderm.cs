/*
 * Armored predator that swims in bursts: random movement often stops active swimming, and while
 * idle it still creeps forward. FixedUpdate resets GoVector to forward unless the fish is
 * escaping, which lets Escape back it away from a larger threat while it snaps at it. EatTarget
 * aims at a point behind or beside living prey. It may drop the chase on the player's entity
 * according to difficulty, or when a raycast hits something. It chooses between damage and consume
 * casts by the target's size and food rules.
 */
using Assets.Code;
using Assets.Code.GameLogic.Things.Foods;
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.Things;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
	public class Placoderm : Predator
	{
		protected override void OnAttemptToSwim()
		{
			base.OnAttemptToSwim();
			if (!IsSwimming)
			{
				// A small forward drift while not swimming. ForceMode.Acceleration ignores mass,
				// and Slow = 1 cancels it.
				rigidbody.AddRelativeForce(Vector3.forward * 0.05f * FixedDeltaTime() * 500 * (1 - Slow), ForceMode.Acceleration);
			}
		}

		protected override void RandomMovement(float ACTION = 1f)
		{
			base.RandomMovement(ACTION);
			// A 30 percent chance per call to stop swimming produces the burst-and-glide rhythm.
			if (Chance(30f))
			{
				IsSwimming = false;
			}
		}

		protected override void FindTargetToEat()
		{
			base.FindTargetToEat();
			// Bumph is never kept as a food target. With no target, the first entity in view that
			// it may eat is hunted instead.
			if (TargetToEat is Bumph)
			{
				TargetToEat = null;
			}
			if (TargetToEat == null)
			{
				for (int i = 0; i < View.thingsIn.Count; i++)
				{
					LivingEntity prey = View.thingsIn[i] as LivingEntity;
					if (CanEatThisTing(prey))
					{
						StartHunting(prey);
						return;
					}
				}
			}

		}

		protected override void RotateToTargetFree()
		{
			base.RotateToTargetFree();
			// Also rotates the rigidbody itself toward the target, at a rate of deltaTime per
			// frame, on top of the base turning.
			rigidbody.MoveRotation(Quaternion.Lerp(rigidbody.rotation, TargetRotation, Time.deltaTime));
		}

		protected override void Escape()
		{
			// Against a larger threat it backs away while facing it, without sprinting. Smaller or
			// equal threats get the normal escape with a forward go vector.
			if (TargetToEscape.Scale > Scale)
			{
				GoVector = Vector3.back;
				IsSwimming = true;
				// Two independent 25 percent rolls switch damage casting on or off; if both
				// succeed, the second call, which turns it off, runs last.
				if (Chance(25))
				{
					Cast(DamageAction, true);
				}
				if (Chance(25))
				{
					Cast(DamageAction, false);
				}
				IsSprinting = false;
				// Turns 10 percent of the way toward the threat per call, so it keeps facing what
				// it backs away from.
				TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.LookRotation(TargetToEscape.Position - Position, transform.up), 0.1f);
			}
			else
			{
				GoVector = Vector3.forward;
				base.Escape();
			}
		}

		protected override void FixedUpdate()
		{
			base.FixedUpdate();
			if (state != State.Escaping)
			{
				// Any go vector other than forward is kept only while escaping.
				GoVector = Vector3.forward;
			}
		}

		protected override void EatTarget()
		{
			if (TargetToEat != null)
			{
				// Two separate 5 percent rolls let sprinting flicker on and off during a chase.
				if (Chance(5f))
				{
					IsSprinting = true;
				}
				if (Chance(5f))
				{
					IsSprinting = false;
				}
				Vector3 attackPosition = TargetToEat.Position - Position;
				if (TargetToEat is LivingEntity && !(TargetToEat as LivingEntity).Dead)
				{
					// Living prey is approached through an attack point; dead bodies and other
					// things are approached at their own position.
					attackPosition = GetAttackPosition(0);
				}
				float Dist = attackPosition.magnitude;
				if (PlayerController.Instance != null && PlayerController.Instance.CurrentLivingEntity == TargetToEat) {
					// On Medium or easier, each call has a 5 percent chance to give up on the
					// player's entity; on Hard, 3 percent; higher settings never give up here.
					if(Gameplay.Instance.Difficulty <= Gameplay.Difficult.Medium){
						if(Chance(5f)){
							StopHunting(TargetToEat);
							return;
						}
					} else if(Gameplay.Instance.Difficulty == Gameplay.Difficult.Hard && Chance(3f)) {
						StopHunting(TargetToEat);
						return;
					}
				}

				Food food = TargetToEat as Food;
				RaycastHit hit;
				// Line of sight is tested on only about 10 percent of calls; a hit anywhere within
				// the distance ends the hunt.
				if (Chance(10) && Physics.Raycast(new Ray(Position, attackPosition.normalized), out hit, Dist, layerMask))
				{
					StopHunting(TargetToEat);
					return;
				}
				bool direct = true;
				// Large prey far away is flanked: with Scale 1 and target scale 0.8, which is
				// above 0.66, the flank applies while Dist exceeds 3.2.
				if (food == null && TargetToEat.Scale > Scale * 0.66f && Dist > TargetToEat.Scale * 4)
				{
					attackPosition = GetAttackPosition(2);
					direct = false;
				}
				TargetRotation = Quaternion.LookRotation(attackPosition, Vector3.up);
				float Angle = Vector3.Angle(Forward, attackPosition);
				// It only swims while the target lies within 90 degrees of its facing, and a flank
				// or a turn-in-place is never a direct attack.
				IsSwimming = Angle < 90;
				direct = direct && IsSwimming;
				// Sprinting and biting are considered once it is within 15 degrees of the target
				// or closer than three times its own scale.
				if (Angle < 15 || Dist < Scale * 3)
				{
					if (Energy > 0.5f)
					{
						if (direct)
						{
							IsSprinting = true;
						}
					}
					if (!direct)
					{
						IsSprinting = false;
					}
					// Bites start within 5 × Scale.
					if (Dist <= 5f * Scale)
					{
						if (direct)
						{
							if (BittenInto == null || food != null)
							{
								if (Action == null || !Action.gameObject.activeSelf)
								{
									// Small enough prey, passive floaters and suckable food get
									// the consume cast; anything else gets the damage cast.
									if ((TargetToEat.Scale < Scale * Fish.EAT_SCALE * EatModifier || TargetToEat is PassiveFloater || (food != null && ((Gameplay.Instance.GameMode != Gameplay.Mode.Survival ? food.CanBeSuckedIn : food.CanBeSuckedInSurvival)))))
									{
										Cast(DamageAction, false);
										Cast(ConsumeAction, true);
									}
									else
									{
										Cast(DamageAction, true);
										Cast(ConsumeAction, false);
									}
								}
								else if (_eater.thingsIn.Contains(TargetToEat) || Chance(20))
								{
									Cast(DamageAction, false);
									Cast(ConsumeAction, false);
								}
							}
						}
					}
				}
			}
			else
			{
				// With no target, it stops damaging and wanders instead.
				Cast(DamageAction, false);
				RandomMovement(1);
			}
		}

		/// <summary>
		/// Point relative to itself that lies offset target scales behind the target, or to its side
		/// when the two face each other.
		/// </summary>
		private Vector3 GetAttackPosition(float offset)
		{
			Vector3 attackPosition = Vector3.zero;
			// True when the two face more toward each other than the same way.
			if (Vector3.Distance(Forward, TargetToEat.Forward) > Vector3.Distance(Forward, -TargetToEat.Forward))
			{
				Vector3 right = TargetToEat.transform.right;
				// When its own forward lies nearer the target's right axis, the point is offset
				// toward the target's left side, and the reverse otherwise.
				if (Vector3.Distance(Forward, right) < Vector3.Distance(Forward, -right))
				{
					attackPosition = TargetToEat.Position - offset * right * TargetToEat.Scale - Position;
				}
				else
				{
					attackPosition = TargetToEat.Position + offset * right * TargetToEat.Scale - Position;
				}
			}
			else
			{
				if (TargetToEat is LivingEntity)
				{
					// Moving prey shifts the point forward. With offset 0 and Magnitude 5, the
					// offset becomes -1.5, so the point leads 1.5 target scales ahead of the prey.
					offset -= (TargetToEat as LivingEntity).Magnitude * 0.3f;
				}
				attackPosition = TargetToEat.Position - offset * TargetToEat.Forward * TargetToEat.Scale - Position;
			}
			return attackPosition;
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
