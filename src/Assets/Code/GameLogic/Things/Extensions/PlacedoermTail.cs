/*
 * A tail whose target strength drops to 10% of strenght while sprinting and to 30% while swimming,
 * with sprinting checked first. subStrenght eases toward that target by at most 3 units per
 * second.
 */
using UnityEngine;

namespace Assets.Code.GameLogic.Things.Extensions
{
    public class PlacedoermTail : Tail
    {
        protected override void SubStrenghtCalculation()
        {
            if (Thing.IsSprinting)
            {
                subStrenght = Mathf.MoveTowards(subStrenght, strenght * 0.1f, Time.deltaTime * 3f);
            }
            else if (Thing.IsSwimming)
            {
                subStrenght = Mathf.MoveTowards(subStrenght, strenght * 0.3f, Time.deltaTime * 3f);
            }
            else
            {
                subStrenght = Mathf.MoveTowards(subStrenght, strenght, Time.deltaTime * 3f);
            }
        }

        protected override void FinalRoatation(Quaternion rot)
        {
            base.FinalRoatation(rot);
        }
    }
}
