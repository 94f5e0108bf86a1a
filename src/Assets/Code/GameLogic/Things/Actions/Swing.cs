/*
 * Drives a charged swing whose offline path expects the owner to be a PirateCrab. It uses the same
 * target rules as the punch: the same crab family, the owner's own type, eggs hatching into that
 * type and babies of it are skipped. After release and the minimum charge, each remaining thing in
 * the eater is hit once per activation, through a network command when networked or AttemptToSwing
 * otherwise. There is no lunge or teeth tint, and a hit leaves mouth strength unchanged.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;
using System.Linq;
using Assets.Code.GameLogic.Things.Crabs;


namespace Assets.Code.GameLogic.Things.Actions
{
	public class Swing : ThingAction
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

		public override void reset()
		{
			base.reset();

			Damaged = false;
			damagedThings.Clear();
			_somethingIn = false;
		}

		protected override void FixedUpdate()
		{
			// When networked, only the authoritative copy runs the hits, so peers without
			// authority send nothing.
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

						if (Thing is RedCrab && thing is RedCrab)
							continue;

						if (Thing is GreenCrab && thing is GreenCrab)
							continue;

						if (Thing is EvilCrab && thing is EvilCrab)
							continue;

						if (thing is EggSphere) {
							var egg = thing as EggSphere;

							// For a Baby owner, eggs of its adult's type are spared as well.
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
								Thing.CallCmdEvent(Thing.GetComponent<NetworkIdentity>(), thing.GetComponent<NetworkIdentity>(), ThingAction.Type.Swing);
							else
								(Thing as PirateCrab).AttemptToSwing(thing, Thing.rigidbody.velocity);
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

			// While the mouth is below half strength it opens at AttackSpeed per second. Once
			// released and closed, Progress runs at twice real time, e.g. a clip from 0.5 to 1
			// finishes in 0.25 s.
			Thing.OpenMouth = Thing.MouthStrenght < .5f;
			float step = Time.deltaTime * Thing.AttackSpeed;

			if (Thing.OpenMouth) {
				Progress += step;
				Thing.MouthStrenght += step;
				Thing.Anger = Mathf.Clamp01(Thing.Anger + .5f);
				Thing.Focus -= Time.deltaTime * 10;
			} else if (_continue) {
				Progress += Time.deltaTime * 2;
				Thing.MouthStrenght += Time.deltaTime * 2;
			}

			Thing.MouthStrenght = Mathf.Clamp01(Thing.MouthStrenght);
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			// Clears the owner's mouth strength whenever the swing is disabled, including by
			// reset.
			Thing.MouthStrenght = 0;
		}
	}
}
