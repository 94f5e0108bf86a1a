/*
 * A predator variant that waits for food to come close. With no current target, it walks the
 * things in its view in list order and hunts the first Meat, or the first living entity that is
 * both within twice its scale and accepted by CanEatThisTing. Its food scan skips LightFood and
 * prefers the PreferedFood type. Any other food needs a clear raycast line of sight. While seeking
 * food it roams only when PassiveValue is below 0.3 and stops swimming above 0.8. Between those
 * values it keeps whatever swimming state it already had.
 */
using UnityEngine;
using UnityEngine.Networking;
using Random = UnityEngine.Random;
using Assets.Code.Things;
using Assets.Code.Things.Foods;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public class AnglerFish : Predator
    {
        public float Fade;
        public float FadeDelay;
        protected override void SetupDrag()
        {
            // Runs after the base setup so this slower animation speed overrides whatever value
            // the base assigns.
            base.SetupDrag();
            SwimAnimSpeedModifier = 0.4f;
        }

        protected override void FindTargetToEat()
        {
            // Searching only happens with no target, so an ongoing hunt is never swapped for a
            // closer or better one.
            if (TargetToEat == null)
            {                
                for (int i = 0; i < View.thingsIn.Count; i++)
                {
                    var meat = View.thingsIn[i] as Meat;
                    // Meat has no distance limit. Whichever qualifying item comes first in the
                    // view list wins, whether it is meat or prey.
                    if (meat != null)
                    {
                        StartHunting(meat);
                        break;
                    }
                    else
                    {
                        var prey = View.thingsIn[i] as LivingEntity;
                        // The reach scales with size: a fish with Scale 1.5 only takes prey closer
                        // than 3 units.
                        if(prey != null && Vector3.Distance(prey.Position, Position) < 2f * Scale && CanEatThisTing(prey))
                        {
                            StartHunting(prey);
                            break;
                        }
                    }
                }
            }
        }             

        protected override void FindFoodDM()
        {
            for (int i = 0; i < View.thingsIn.Count; i++)
            {
                Food food = View.thingsIn[i] as Food;
                // Food must be worth at least the fish's scale. For example, at Scale 1 a food
                // with BonusValue 0.8 is ignored entirely.
                if (food != null && food.BonusValue >= Scale)
                {
                    if (food is Foods.LightFood)
                        continue;
                    // An exact runtime type match with the preferred food skips the experience and
                    // line-of-sight checks.
                    if (PreferedFood != null && food.GetType() == PreferedFood.GetType())
                    {
                        StartHunting(food);
                        break;
                    }
                    else if (food.GetExpValue() >= Scale / 2f && !(food.Skin == SkinType.Plate && Mouth != MouthType.Beak))
                    {
                        // This is reached only when the experience value is at least half the
                        // scale and the food is not plate-skinned (unless the mouth is a beak).
                        var dir = food.Position - Position;
                        var distance = dir.magnitude;
                        RaycastHit hit;
                        // A hit before the food means something blocks the view, so this food is
                        // skipped and the scan continues.
                        if (Physics.Raycast(new Ray(Position, dir.normalized), out hit, distance, layerMask))
                            continue;
                        StartHunting(food);
                        break;
                    }
                }
            }
        }

        public override void Confront(ActiveThing other)
        {
            // Only about one confrontation in ten reaches the base logic; the rest are ignored.
            if (Random.Range(0f,100f) < 10f)
                base.Confront(other);
        }

        protected override void RandomMovement(float ACTION = 1)
        {
            if (state == State.SeekingFood)
            {
                if (PassiveValue < 0.3f)
                {
                    base.RandomMovement(ACTION);
                    if (Chance(40f))
                    {
                        var angle = TargetRotation.eulerAngles;
                        // Blends toward a random heading, with yaw within ±30 and pitch skewed
                        // toward negative offsets, mixed with the direction home by 0.3 minus
                        // RoamStrenght. Adding Vector3.forward keeps the look vector nonzero when
                        // the fish sits exactly at Home.
                        TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.Lerp(Quaternion.Euler(new Vector3(angle.x + UnityEngine.Random.Range(-30f, 2f), angle.y + UnityEngine.Random.Range(-30f, 30f), angle.z)), Quaternion.LookRotation(Home - Position + Vector3.forward), 0.3f - RoamStrenght), 0.5f);
                    }
                    IsSwimming = true;
                }
                else if (PassiveValue > 0.8f)
                {
                    IsSwimming = false;
                }
            }
            else
            {
                base.RandomMovement(ACTION);
            }
        }

        private void UNetVersion()
        {
        }

        /// <summary>
        /// No extra state is synced here; both directions defer wholly to the base.
        /// </summary>
        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            return base.OnSerialize(writer, forceAll);
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            base.OnDeserialize(reader, initialState);
        }
    }
}
