
/*
 * TurtleHide toggles a Turtle's shell state on each activation, ten seconds apart. Hiding sets
 * isHidden, blends Hide in and fades Swim, Walk, Idle and OpenMouth out. Unhiding clears the flag
 * and only fades Hide out. Other entities only get the cooldown.
 */
namespace Assets.Code.GameLogic.Things.Abilities.Extensions.Actives
{
    using SpecialFishes;

    public class TurtleHide : Active
    {
        public override float Cooldown
        {
            get { return 10; }
        }

        public override void Activate(LivingEntity e)
        {
            base.Activate(e);

            var turtle = e as Turtle;
            if (turtle != null)
            {
                if (!turtle.isHidden)
                {
                    turtle.isHidden = true;
                    turtle.Animation.Blend("Hide", 1);
                    turtle.Animation.Blend("Swim", 0);
                    turtle.Animation.Blend("Walk", 0);
                    turtle.Animation.Blend("Idle", 0);
                    turtle.Animation.Blend("OpenMouth", 0);
                }
                else
                {
                    turtle.isHidden = false;
                    turtle.Animation.Blend("Hide", 0);
                }
            }
        }
    }
}
