/*
 * A meat whose public IsDead flag becomes true after any damage, of any amount, once the base
 * handling has run.
 */
using Assets.Code.Things.Foods;
using UnityEngine;

namespace Assets.Code.GameLogic.Things.Foods
{
    public class Sardine : Meat
    {
        public bool IsDead;

        public override void TakeDamage(float damage, LivingEntity attacker, LivingEntity.DamageType type)
        {
            base.TakeDamage(damage, attacker, type);

            IsDead = true;
        }
    }
}
