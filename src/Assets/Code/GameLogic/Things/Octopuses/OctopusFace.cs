/*
 * Empty component type; Octopus holds a reference to it in Face.
 */
using UnityEngine;

namespace Assets.Code.GameLogic.Things.Octopuses
{
    public class OctopusFace : MonoBehaviour
    {

    }
}
