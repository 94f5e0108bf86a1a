/*
 * Fish that passes every damage call to the base with zero damage.
 */
using UnityEngine;
using Assets.Code;
using Assets.Code.Things;

public class Zombie : Fish 
{
    public override void DealDamage(ActiveThing thing, float damage, DamageType type)
    {
        damage = 0;
        base.DealDamage(thing, damage, type);
    }
}
