/*
 * SlashSword is a trigger hitbox, also active in edit mode, that damages an ActiveThing of a
 * different type from Main when it enters. The damage scales with Main's PassiveValue. Unless the
 * target is Food, both bodies are then pushed apart along Main's velocity.
 */
using UnityEngine;
using Assets.Code;
using Assets.Code.Things;
using Assets.Code.GameLogic.Things.SpecialFishes;

[ExecuteInEditMode]
public class SlashSword : MonoBehaviour 
{
    public LivingEntity Main;
    void OnTriggerEnter(Collider other)
    {
        // Colliders with no rigidbody, and Main's own body, are ignored.
        if (Main.rigidbody != null && other.attachedRigidbody != null && other.attachedRigidbody != Main.rigidbody)
        {
            var thing = other.attachedRigidbody.GetComponent<ActiveThing>();
            if (thing != null && thing.GetType() != Main.GetType())
            {
                // Main's special baby type is spared, and so is a Baby's adult type.
                if (Main.SpecialBaby != null && Main.SpecialBaby.GetType() == thing.GetType())
                {
                    return;
                }
                
                if (Main is Baby && (Main as Baby).AdultFish.GetType() == thing.GetType())
                {
                    return;
                }

                // Damage is five times the scale damage times the charge, so a charge of zero
                // deals nothing.
                Main.DealDamage(thing, LivingEntity.CalculateDamage(Main.Scale)*5*Main.PassiveValue,
                    LivingEntity.DamageType.Normal);
                if (!(thing is Food))
                {
                    // The push factor is clamped to 0.3–0.6 and scaled by the scale ratio. A Main
                    // twice the target's scale pushes the target twice as hard and is pushed back
                    // half as hard.
                    other.attachedRigidbody.AddForceAtPosition(Main.rigidbody.velocity * (Main.Scale/thing.Scale)*Mathf.Clamp(Main.PassiveValue, 0.3f, 0.6f),
                        transform.position, ForceMode.VelocityChange);
                    Main.rigidbody.AddForceAtPosition(-Main.rigidbody.velocity * (thing.Scale/Main.Scale)*Mathf.Clamp(Main.PassiveValue, 0.3f, 0.6f),
                        other.transform.position, ForceMode.VelocityChange);
                }
            }   
        }
    }
}
