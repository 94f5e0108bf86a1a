/*
 * A prop that ignores damage, except that a hit from a GreenKingCrab hands the scepter to that
 * crab through GiveScepter.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Code.GameLogic.Things.Crabs
{
    public class KingScepter : ActiveThing
    {
        public override void TakeDamage(float damage, LivingEntity attacker, LivingEntity.DamageType type)
        {
            // base.TakeDamage is never called, so the scepter itself is never damaged.
            if (attacker is GreenKingCrab)
            {
                (attacker as GreenKingCrab).GiveScepter(this);
            }
        }
        
#region Unity calls
        void UNetVersion()
        {
            // 0 bytes
        }

        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            return base.OnSerialize(writer, forceAll);
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            base.OnDeserialize(reader, initialState);
        }
        #endregion
    }
}
