/*
 * Predator with no members of its own; everything is inherited.
 */
namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public class Salmon : Predator
    {

    }
}
