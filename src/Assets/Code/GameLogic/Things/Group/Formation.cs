/*
 * Declares an empty component type that a group can hold as its Formation.
 */
using UnityEngine;

namespace Assets.Code.GameLogic.Things.Group
{
    public class Formation : MonoBehaviour
    {
    }
}
