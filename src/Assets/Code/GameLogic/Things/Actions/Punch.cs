/*
 * Drives a charged punch for a LivingEntity. FixedUpdate runs only on the authoritative copy when
 * networked. After release it hits each eligible thing in the owner's eater once, by a network
 * command or a direct AttemptToPunch. LateUpdate advances the clip Progress and mouth strength and
 * tints the teeth. The base Progress setter resets and hides the action once the clip passes its
 * end.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;
using System.Linq;

using Assets.Code.GameLogic.Things.Crabs;


namespace Assets.Code.GameLogic.Things.Actions
{
	public class Punch : ThingAction
	{
		public tk2dSprite TopTeeth, BottomTeeth;

		bool Damaged, _somethingIn;
		/// <summary>
		/// Targets hit since the last reset, so each one is hit at most once per punch.
		/// </summary>
		List<ActiveThing> damagedThings = new List<ActiveThing>();

		private bool SomethingIn
		{
			get { return _somethingIn; }
			set {
				if (_somethingIn != value) {
					_somethingIn = value;
				}
			}
		}

		public override void reset()
		{
			base.reset();

			Damaged = false;
			damagedThings.Clear();
			_somethingIn = false;
		}

		protected override void FixedUpdate()
		{
			if (CustomNetworkManager.IsClient || CustomNetworkManager.IsServer)
			{
				if (!Thing.hasAuthority)
					return;
			}

			base.FixedUpdate();

			List<ActiveThing> things = Thing._eater.thingsIn;
			SomethingIn = things.Count > 0;

			// Lunge window: a forward velocity change of 3 / Progress on each fixed step, e.g. 5
			// at Progress 0.6.
			if (Progress > 0.55f && Progress < 0.65f) {
				Thing.rigidbody.AddRelativeForce(Vector3.forward * 3 / Progress, ForceMode.VelocityChange);
			}



			// A hit needs release plus a charge of _minimalLenght / 2 / AttackSpeed seconds, e.g.
			// 0.75 / 2 / 1.5 = 0.25 s.
			if (_continue && !Damaged && _lenght >= _minimalLenght / 2f / Thing.AttackSpeed) {
				if (things.Count > 0) {
					bool nullCleaning = false;

					foreach (var thing in things) {
						if (thing == null) {
							nullCleaning = true;
							continue;
						}

						if (Thing is RedCrab && thing is RedCrab)
							continue;

						if (Thing is GreenCrab && thing is GreenCrab)
							continue;

						if (Thing is EvilCrab && thing is EvilCrab)
							continue;

						if (thing is EggSphere) {
							var egg = thing as EggSphere;

							if (Thing is Assets.Code.GameLogic.Things.SpecialFishes.Baby && (Thing as Assets.Code.GameLogic.Things.SpecialFishes.Baby).AdultFish.GetType() == egg.ToHatchAdultType)
								continue;

							if (egg.ToHatchAdultType == Thing.GetType())
								continue;
						}

						if (thing is Assets.Code.GameLogic.Things.SpecialFishes.Baby) {
							var baby = thing as Assets.Code.GameLogic.Things.SpecialFishes.Baby;

							if (baby.AdultFish.GetType() == Thing.GetType())
								continue;
						}

						if (thing.GetType() == Thing.GetType())
							continue;

						if (damagedThings.Contains(thing) || thing.rigidbody == null)
							continue;

						try {
							if (CustomNetworkManager.IsClient || CustomNetworkManager.IsServer)
								Thing.CallCmdEvent(Thing.GetComponent<NetworkIdentity>(), thing.GetComponent<NetworkIdentity>(), ThingAction.Type.Punch);
							else if (!(Network.isClient || Network.isServer) || (Thing.hasAuthority && thing.hasAuthority))
								Thing.AttemptToPunch(thing, Thing.rigidbody.velocity);
						} catch (Exception e) { Debug.LogException(e); }

						// These are set outside the try, so a hit that threw still counts. The
						// loop goes on, so all eligible targets present in this step are hit.
						Damaged = true;
						damagedThings.Add(thing);
					}

					// Nulls are removed after the loop because changing the list during foreach
					// would throw.
					if (nullCleaning)
						Thing._eater.thingsIn.RemoveAll(thing => thing == null);
				}

				if (Damaged) {
					Thing.OpenMouth = false;

					_lenght = _minimalLenght / 2f;
					// A strength of 0 makes LateUpdate treat the mouth as open again, so Progress
					// then rises at the AttackSpeed rate.
					Thing.MouthStrenght = 0;
				}

			}

		}

		protected override void Setup()
		{
			base.Setup();

			foreach (var thing in Thing.View.thingsIn) {
				var other = thing as LivingEntity;

				if (other != null)
					other.Confront(Thing);
			}
		}

		protected override void LateUpdate()
		{
			base.LateUpdate();

			// The mouth counts as open below half strength. Starting from 0 with AttackSpeed 2,
			// strength reaches 0.5 after 0.25 s.
			Thing.OpenMouth = Thing.MouthStrenght < .5f;
			float step = Time.deltaTime * Thing.AttackSpeed;

			if (Thing.OpenMouth) {
				Progress += step;
				Thing.MouthStrenght += step;
				Thing.Anger = Mathf.Clamp01(Thing.Anger + .5f);
				Thing.Focus -= Time.deltaTime * 10;
			} else if (_continue) {
				Progress += Time.deltaTime;
				Thing.MouthStrenght += Time.deltaTime * 2;
			}

			Thing.MouthStrenght = Mathf.Clamp01(Thing.MouthStrenght);

			var color = TopTeeth.color;
			// Alpha fades toward 0 near both ends of Progress and toward 0.5 in between. Blue
			// drops to 0 while the eater holds something.
			color.a = Mathf.Lerp(color.a, (Progress > 0.95) || (Progress < 0.05f) ? 0 : 0.5f, Time.deltaTime * 10);
			color.b = SomethingIn ? 0f : 1f;

			TopTeeth.color = color;
			BottomTeeth.color = color;
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			Thing.MouthStrenght = 0;
		}
	}
}
