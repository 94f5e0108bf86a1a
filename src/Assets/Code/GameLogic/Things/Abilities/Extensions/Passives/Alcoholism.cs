/*
 * Alcoholism starts a Crab's PassiveValue at 0.5 and decays it by 1/120 per second. Each fixed
 * step it adds sway while grounded and rescales damage from the DamageStat captured at Apply, so
 * the changes never compound.
 */
using Assets.Code.GameLogic.Things.Crabs;

namespace Assets.Code.GameLogic.Things.Abilities.Extensions.Passives
{
    using UnityEngine;

    public class Alcoholism : Passive
    {
        public override void Apply(LivingEntity e)
        {
            base.Apply(e);

            var crabbo = e as Crab;
            crabbo.PassiveValue = 0.5f;

            var baseDamage = crabbo.DamageStat;
            crabbo.OnFixedUpdate += f =>
            {
                crabbo.PassiveValue -= f/120f;

                if (e.PassiveValue > 0.25f && crabbo.Grounded)
                {
                    // Sway strength is Clamp((p*p - 0.25)*2, 0, 2). That gives zero at p = 0.5 and
                    // 1.5 at p = 1.
                    e.TargetRotation *=
                        Quaternion.Euler(new Vector3(0,
                                             Mathf.Cos(Time.time*1.5f)*3f,
                                             Mathf.Cos(Time.time*2f)*0.5f)
                                         *Mathf.Clamp((e.PassiveValue*e.PassiveValue - 0.25f)*2f, 0f, 2f));
                }
                // Swing doubles the base term. For example, p = 0.5 without Swing gives 2.5 times
                // baseDamage.
                e.DamageStat = baseDamage *
                               ((e.DamageAction == Actions.ThingAction.Type.Swing ? 2 : 1) + e.PassiveValue*3);
            };
        }
    }
}
