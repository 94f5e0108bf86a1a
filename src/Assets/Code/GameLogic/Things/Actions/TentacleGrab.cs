/*
 * Drives a squid's tentacle grab. The owner is cached as a Squid in Setup and used for the grab
 * calls and the release push. Continue rewinds the TentacleAttack clip and pushes the squid
 * backward on its first call only. FixedUpdate then grabs every thing in the eater once per
 * activation with no kinship filter. LateUpdate blends the squid's prepare and attack clips while
 * advancing this action's own Progress.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;
using System.Linq;
using Assets.Code.GameLogic.Things.SpecialFishes;


namespace Assets.Code.GameLogic.Things.Actions
{
	public class TentacleGrab : ThingAction
	{
		bool Damaged;
		List<ActiveThing> damagedThings = new List<ActiveThing>();

		private bool _somethingIn;

		private bool SomethingIn
		{
			get { return _somethingIn; }
			set { if (_somethingIn != value) {
					_somethingIn = value;

					if (!Damaged) {
						Color swordColor = (value ? new Color(1, 0.4f, 0f) : Color.white);
						swordColor.a = 0.4f;
					}
				}
			}
		}

		Squid squid { get; set; }

		protected override void Setup()
		{
			base.Setup();
			squid = Thing as Squid;
		}

		public override void reset()
		{
			base.reset();

			Damaged = false;
			damagedThings.Clear();
			_somethingIn = false;
		}

		public override void Continue()
		{
			// This runs only on the first call after a reset, because base.Continue sets _continue
			// afterwards. The push is Scale * 3, e.g. 6 at scale 2.
			if (!_continue) {
				squid.Animation["TentacleAttack"].time = 0;
				squid.rigidbody.AddRelativeForce(-Vector3.forward * Thing.Scale * 3, ForceMode.VelocityChange);
			}

			base.Continue();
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

			if (_continue && !Damaged && _lenght >= _minimalLenght / 2f / Thing.AttackSpeed) {
				if (things.Count > 0) {
					bool nullCleaning = false;

					foreach (var thing in things) {
						if (thing == null) {
							nullCleaning = true;
							continue;
						}

						// Any non-null thing with a rigidbody is grabbed, including the owner's
						// own kind.
						if (damagedThings.Contains(thing) || thing.rigidbody == null)
							continue;

						try {
							if (CustomNetworkManager.IsClient || CustomNetworkManager.IsServer)
								squid.CallCmdEvent(Thing.GetComponent<NetworkIdentity>(), thing.GetComponent<NetworkIdentity>(), ThingAction.Type.TentacleGrab);
							else
								squid.AttemptToTentacleGrab(thing, Thing.rigidbody.velocity);
						} catch (Exception e) { Debug.LogException(e); }

						Damaged = true;
						damagedThings.Add(thing);
					}

					if (nullCleaning)
						Thing._eater.thingsIn.RemoveAll(thing => thing == null);
					
				}

				if (Damaged) {
					Thing.OpenMouth = false;

					_lenght = _minimalLenght / 2f;
					Thing.MouthStrenght = 0;

					var swordColor = new Color(1, 0.1f, 0f);
					swordColor.a = 0.5f;
				}
			}

		}

		protected override void LateUpdate()
		{
			base.LateUpdate();

			Thing.OpenMouth = Thing.MouthStrenght < .5f;
			float step = Time.deltaTime * Thing.AttackSpeed;

			if (_continue) {
				// The attack clip, at AttackSpeed, starts only once the same charge threshold used
				// by FixedUpdate is reached.
				if (_lenght >= _minimalLenght / 2f / Thing.AttackSpeed) {
					Thing.Animation["TentacleAttack"].speed = Thing.AttackSpeed;
					Thing.Animation.Blend("TentacleAttack-Prepare", 0, 0.3f);
					Thing.Animation.Blend("TentacleAttack", 1, .1f);
				}
			} else {
				// While charging, the prepare pose plays at a third of AttackSpeed and fades in
				// over 1.7 s.
				Thing.Animation["TentacleAttack-Prepare"].speed = Thing.AttackSpeed / 3f;
				Thing.Animation.Blend("TentacleAttack-Prepare", 1, 1.7f);
				Thing.Animation.Blend("TentacleAttack", 0, 0.5f);
			}

			if (Thing.OpenMouth) {
				Progress += step;
				Thing.MouthStrenght += step;
				Thing.Anger = Mathf.Clamp01(Thing.Anger + .5f);
				Thing.Focus -= Time.deltaTime * 10;
			} else if (_continue) {
				// When released and closed, Progress runs at twice real time.
				Progress += Time.deltaTime * 2;
				Thing.MouthStrenght += Time.deltaTime * 2;
			}

			Thing.MouthStrenght = Mathf.Clamp01(Thing.MouthStrenght);
		}
	}
}
