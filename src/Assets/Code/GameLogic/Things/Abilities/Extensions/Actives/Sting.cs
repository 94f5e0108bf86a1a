
/*
 * Sting restarts its ten-second cooldown, then passes the cast to the Megalograptus entity's own
 * OnActiveCast handler.
 */
namespace Assets.Code.GameLogic.Things.Abilities.Extensions.Actives
{
    using SpecialFishes;

    public class Sting : Active
    {
        public override float Cooldown
        {
            get { return 10; }
        }

        public override void Activate(LivingEntity e)
        {
            base.Activate(e);

            var megalograptus = e as Megalograptus;

            megalograptus.OnActiveCast();
        }
    }
}
