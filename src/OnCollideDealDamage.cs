/*
 * Lets Main deal scale-based damage to another ActiveThing it collides with. The hit is ignored
 * for bodies without a Rigidbody, for Main itself, for things of the same exact type, and for
 * Plate skins. Non-food targets are also pushed away from Main.
 */
using Assets.Code;
using Assets.Code.GameLogic.Things;
using UnityEngine;

[ExecuteInEditMode]
public class OnCollideDealDamage : MonoBehaviour
{
    public LivingEntity Main;

    public float DamageMultiplier = 1f;

    public float ForceMultiplier = 1f;

    private void OnCollisionEnter(Collision collision)
    {
        var col = collision.collider;
        var body = col.attachedRigidbody;

        if (body == null)
            return;
        if (body == Main.rigidbody)
            return;

        var at = body.GetComponent<ActiveThing>();

        if (at == null)
            return;

        // Compares exact runtime types, so a subclass of Main's type can still be hit.
        if (at.GetType() == Main.GetType())
            return;

        if (at.Skin == ActiveThing.SkinType.Plate)
            return;

        Main.DealDamage(at, LivingEntity.CalculateDamage(Main.Scale) * DamageMultiplier);

        if (!(at is Assets.Code.Things.Food))
        {
            // The direction runs from Main to the hit collider, but the push is applied at this
            // component's position.
            var force = (col.transform.position - Main.transform.position).normalized * ForceMultiplier;

            body.AddForceAtPosition(force, transform.position, ForceMode.VelocityChange);
        }
    }
}
