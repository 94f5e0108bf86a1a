/*
 * Placoderm that eats only other species between a tenth and half its scale, and also flees any
 * Predator larger than scale 0.7.
 */
using Assets.Code.Things.SpecialFishes;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public class Titanichtys : Placoderm
    {
        public override bool CanEatThisTing(LivingEntity thing)
        {
            // Both bounds are exclusive: at Scale 10, prey must lie between 1 and 5.
            return thing != null && thing.GetType() != GetType() &&
                   thing.Scale < Scale*0.5f && thing.Scale > Scale*0.1f;
        }

        /// <summary>
        ///     Setup weird behaviour
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public override bool ShouldGetScared(LivingEntity other)
        {
            bool shouldScare = base.ShouldGetScared(other);
            if (!shouldScare)
            {
                if (other is Predator && other.Scale > 0.7f)
                    shouldScare = true;
            }
            return shouldScare;
        }
    }
}
