/*
 * Drives eating for a LivingEntity. On the first fixed step after each reset it pulls nearby Food
 * toward the eater and opens the mouth fully. On every step it tries each eligible thing in the
 * eater: a PirateCrab drinks Rum, and other eating happens once EatDelay is negative. LateUpdate
 * advances Progress at the speed captured in Setup and lets mouth strength decay, so the clip
 * ending resets the action.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;



public class Eat : Assets.Code.GameLogic.Things.Actions.ThingAction
{
	
	float baseAttackSpeed;

	bool _checked;

	protected override void Setup()
	{
		base.Setup();

		// Captured on the first owner assignment, so later AttackSpeed changes do not alter the
		// clip rate.
		baseAttackSpeed = this.Thing.AttackSpeed;
	}

	public override void	reset()
	{
		base.reset();
		_checked = false;
	}

	protected override void FixedUpdate()
	{
		if (CustomNetworkManager.IsClient || CustomNetworkManager.IsServer)
		{
			if (!Thing.hasAuthority)
				return;
		}

		base.FixedUpdate();

		//Attract food
		if (!_checked) {
			foreach (var thing in Thing.View.thingsIn) {
				var food = thing as Assets.Code.Things.Food;

				if (food != null && food.rigidbody != null) {
					var dst = Vector3.Distance(food.transform.position, Thing.Position);

					// The pull radius is (1 + Scale) * 1.5, e.g. 3 at scale 1. The pull is
					// (MaxHealth / HealthStat) * 5 / clamp(dst, 1, 10), so a ratio of 2 at
					// distance 2 gives 5.
					if (dst < (1 + Thing.Scale) * 1.5f) {
						food.rigidbody.AddForce((Thing._eater.transform.position - food.transform.position).normalized * (Thing.MaxHealth / Thing.HealthStat) * 5 / Mathf.Clamp(dst, 1, 10), ForceMode.VelocityChange);
					}
				}
			}

			if (Thing != null)
				Thing.MouthStrenght = 1;
		}

		_checked = true;

		if (Thing._eater.thingsIn.Count > 0) {
			bool nullClean = false;

			foreach (var thing in Thing._eater.thingsIn) {
				if (thing == null) {
					nullClean = true;
					continue;
				}

				if (thing is EggSphere) {
					var egg = thing as EggSphere;

					if (Thing is Assets.Code.GameLogic.Things.SpecialFishes.Baby && ((Thing as Assets.Code.GameLogic.Things.SpecialFishes.Baby).AdultFish).GetType() == egg.ToHatchAdultType)
						continue;

					if (egg.ToHatchAdultType == Thing.GetType())
						continue;
				}

				if (Thing.rigidbody == null || thing.enabled == false || thing.CanBeEaten == false || (Thing is Assets.Code.GameLogic.Things.Crabs.Crab && (thing is Assets.Code.GameLogic.Things.Crabs.Crab)))
					continue;

				if (thing is Assets.Code.GameLogic.Things.SpecialFishes.Baby) {
					var baby = thing as Assets.Code.GameLogic.Things.SpecialFishes.Baby;

					if (baby.AdultFish.GetType() == Thing.GetType())
						continue;
				}
				

				// Nothing records finished targets, so a thing left in the eater is tried again on
				// each step that passes the checks.
				if (Thing is Assets.Code.GameLogic.Things.Crabs.PirateCrab && thing is Assets.Code.GameLogic.Things.Rum)
					(Thing as Assets.Code.GameLogic.Things.Crabs.PirateCrab).AttepmtToDrink(thing as Assets.Code.GameLogic.Things.Rum, Thing.rigidbody.velocity);
				else if (Thing.EatDelay < 0) {
					if (CustomNetworkManager.IsClient || CustomNetworkManager.IsServer)
						Thing.CallCmdEvent(Thing.GetComponent<NetworkIdentity>(), thing.GetComponent<NetworkIdentity>(), Assets.Code.GameLogic.Things.Actions.ThingAction.Type.Eat);
					else
						Thing.AttepmtToEat(thing);
				}
			}

			if (nullClean)
				Thing._eater.thingsIn.RemoveAll(thing => thing == null);
		}
	}

	protected override void LateUpdate()
	{
		base.LateUpdate();

		float step = Time.deltaTime * baseAttackSpeed;
		Progress += step;

		// Strength falls three times faster above 0.5, e.g. from 1 to 0.5 in 1/6 s at speed 1.
		if (Thing.MouthStrenght > .5f)
			Thing.MouthStrenght -= step * 3;
		else
			Thing.MouthStrenght -= step;

		Thing.Focus -= Time.deltaTime * 10;
		Thing.MouthStrenght = Mathf.Clamp01(Thing.MouthStrenght);
	}
}
