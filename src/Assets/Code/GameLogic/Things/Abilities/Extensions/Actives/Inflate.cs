/*
 * Inflate has a ten-second cooldown. After restarting the cooldown, it calls the Fugu's own cast
 * handler and raises PassiveValue by one.
 */
using Assets.Code.GameLogic.Things.SpecialFishes;

namespace Assets.Code.GameLogic.Things.Abilities.Extensions.Actives
{

    public class Inflate : Active
    {
        public override float Cooldown
        {
            get { return 10; }
        }

        public override void Activate(LivingEntity e)
        {
            base.Activate(e);

            var fugu = e as Fugu;
            fugu.OnActiveCast();
            e.PassiveValue += 1;
        }
    }
}
