/*
 * InkB, on a 20-second cooldown, spawns an ink effect parented to the entity and makes the entity
 * invisible for five seconds. The reset is skipped if the entity is gone by then.
 */
using Assets.Code.Generic;
using UnityEngine;

public class InkB : Assets.Code.GameLogic.Things.Abilities.Active {
    public override float Cooldown {
        get { return 20; }
    }

    public override void Activate(Assets.Code.LivingEntity e) {
        base.Activate(e);
        var fx = GFX.Instance.Spawn("Inkoust", e.transform.position, e.transform.rotation);
        fx.transform.parent = e.transform;
        fx.transform.localScale = Vector3.one;
        e.Invisible = true;
        RunOnUnity.RunDelayed(5, () =>
        {
            if (e != null)
            {
                e.Invisible = false;
            }
        });
    }
}
