/*
 * A trigger volume for things that enter it. Without a Teleport target it kills any living entity
 * and destroys the thing after 5 seconds. With a target it moves the thing there and frees it from
 * joints. It then parents the thing to the map tree node at that point 10 seconds later, and moves
 * the camera if the thing is the player's current entity.
 */
using System.Collections;
using Assets.Code.Maps;
using UnityEngine;

public class Killzone : MonoBehaviour
{
    public Transform Teleport;

    private void OnTriggerEnter(Collider other)
    {
        Assets.Code.ActiveThing at = other.attachedRigidbody.GetComponent<Assets.Code.ActiveThing>();
        if (at != null)
        {
            Assets.Code.LivingEntity entity = at as Assets.Code.LivingEntity;
            if (Teleport == null)
            {
                if (entity != null)
                    entity.TakeDamage(entity.Health*1.1f, entity,
                        Assets.Code.LivingEntity.DamageType.Normal);

                at.DestroySelf(5.0f);
            }
            else
            {
                at.transform.position = Teleport.position;
                MapQuadTree tree = Map.Instance.Root.GetTreeFor(new Vector2(Teleport.position.x, Teleport.position.z));

                if (at is Assets.Code.LivingEntity)
                {
                    (at as Assets.Code.LivingEntity).DestroyJoint();
                    if ((at as Assets.Code.LivingEntity).Bitten.Count > 0)
                        foreach (Assets.Code.ActiveThing bitten in (at as Assets.Code.LivingEntity).Bitten)
                            if (bitten is Assets.Code.LivingEntity)
                                (bitten as Assets.Code.LivingEntity).DestroyJoint();
                }

                // Runs on the moved thing, so the wait ends with it if it is destroyed. It is
                // unparented at once, and the tree node becomes its parent after 10 seconds.
                at.StartCoroutine(PlaceIntoRoot(at, tree.transform));
                at.transform.parent = null;

                if (Assets.Code.PlayerController.Instance != null
                    && Assets.Code.PlayerController.Instance.CurrentLivingEntity != null
                    && Assets.Code.PlayerController.Instance.CurrentLivingEntity == entity)
                    Assets.Code.PlayerController.Instance.Camera.transform.position = Teleport.position;
            }
        }
    }

    private IEnumerator PlaceIntoRoot(Assets.Code.ActiveThing at, Transform t)
    {
        yield return new WaitForSeconds(10);
        if (at != null && t != null)
            at.transform.parent = t;
    }
}
