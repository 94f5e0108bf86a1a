/*
 * Runs a pirate crab's drinking action. It sets MouthStrenght to 1 on the first fixed step, tries
 * to drink each Rum in the eater's contents every fixed step, and lowers MouthStrenght each frame.
 */
using UnityEngine;
using System;
using Assets.Code.GameLogic.Things;
using Assets.Code.GameLogic.Things.Actions;
using Assets.Code.GameLogic.Things.Crabs;

public class Drink : ThingAction
{

    private bool _checked;

    
    public override void reset()
    {
        base.reset();
        _checked = false;
    }       

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        // _checked becomes true after the first step whatever happens, so the strength is set only
        // once per reset.
        if (_checked == false && Thing != null)
        {
            Thing.MouthStrenght = 1;
        }
        _checked = true;

        if (Thing._eater.thingsIn.Count > 0)
        {
            var thingWasDestroyed = false;
            foreach (var thing in Thing._eater.thingsIn)
            {
                if (thing == null)
                {
                    thingWasDestroyed = true;
                    continue;
                }

                // Only Rum is drunk, and the owner is treated as a PirateCrab.
                if(thing is Rum)
                {
                    (Thing as PirateCrab).AttepmtToDrink(thing as Rum, Thing.rigidbody.velocity);
                }                                     
            }
            if(thingWasDestroyed)
            {
                Thing._eater.thingsIn.RemoveAll((thing) => thing == null);
            }
            
        }
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();
        
        var step = Time.deltaTime * Thing.AttackSpeed;
        Progress += step;

        // Strength falls three times as fast above 0.5: at step 0.02 it loses 0.06 per frame there
        // and 0.02 below.
        if (Thing.MouthStrenght > 0.5)
        {
            Thing.MouthStrenght -= step * 3;
        }
        else
        {
            Thing.MouthStrenght -= step;
        }
        Thing.Focus -= Time.deltaTime * 10;
        
        Thing.MouthStrenght = Mathf.Clamp01(Thing.MouthStrenght);
        

    }
}
