/*
 * Ambush scales damage by speed at the moment of a hit. Between hits, PassiveValue smoothly tracks
 * the same speed ratio.
 */
using Assets.Code.GameLogic.Things.Extensions;

namespace Assets.Code.GameLogic.Things.Abilities.Extensions.Passives
{
    using UnityEngine;

    public class Ambush : Passive
    {
        public override void Apply(LivingEntity e)
        {
            base.Apply(e);

            var sail = e.GetComponent<Sail>();

            var baseDamage = e.DamageStat;

            e.BeforeDealDamage += (thing, f, dd) =>
            {
                // The ratio is Magnitude/MaxSpeed with a Sail, otherwise
                // (Magnitude/MovemSpeed)*0.2; both are clamped to 0..1.
                if (sail != null)
                    e.PassiveValue = Mathf.Clamp01(e.Magnitude / sail.MaxSpeed);
                else
                    e.PassiveValue = Mathf.Clamp01(e.Magnitude / e.MovemSpeed*0.2f);

                // Full ratio gives three times base damage, with a floor of 0.6 times base. For
                // example, p = 0.1 gives 0.3, which is raised to 0.6.
                e.DamageStat = Mathf.Clamp(baseDamage * e.PassiveValue * 3, baseDamage * 0.6f, 999999f);
            };

            e.OnFixedUpdate += f =>
            {
                if (sail != null)
                    e.PassiveValue = Mathf.Lerp(e.PassiveValue, Mathf.Clamp01(e.Magnitude / sail.MaxSpeed),
                        f*5);
                else
                    e.PassiveValue = Mathf.Lerp(e.PassiveValue, Mathf.Clamp01(e.Magnitude / e.MovemSpeed*0.2f), f*5);
            };
        }
    }
}
