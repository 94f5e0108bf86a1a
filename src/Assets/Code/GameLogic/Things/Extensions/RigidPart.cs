/*
 * An empty marker component that is also active in edit mode and has no behaviour of its own.
 */
using UnityEngine;

namespace Assets.Code.GameLogic.Things.Extensions
{
    [ExecuteInEditMode]
    public class RigidPart : MonoBehaviour
    {
    }
}
