/*
 * Blue subtype with no behaviour of its own; everything is inherited.
 */
using Assets.Code.Things.SpecialFishes;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public class Wachuma : Blue
    {
    }
}
