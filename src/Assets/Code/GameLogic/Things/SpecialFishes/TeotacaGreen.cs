/*
 * Predator subtype with no behaviour of its own; everything is inherited.
 */
namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public class TeotacaGreen : Predator
    {
    }
}
