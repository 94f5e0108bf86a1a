/*
 * Holds sail tuning values and registers itself with the Fish on the same object at Start, so that
 * object must carry a Fish component.
 */
using Assets.Code.Things;
using UnityEngine;

namespace Assets.Code.GameLogic.Things.Extensions
{
    public class Sail : MonoBehaviour
    {
        public bool RotateOnMove;
        public float RotateOnMoveMin = 0.1f;
        public float SteeringStrenght = 5f;
        public float MaxSpeed = 4f;
        public float Drag = 0.4f;

        private void Start()
        {
            GetComponent<Fish>().SetSail(this);
        }
    }
}
