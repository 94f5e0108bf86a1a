/*
 * A food that only adds a live count, raised in Start and lowered in OnDestroy.
 */
using UnityEngine;

namespace Assets.Code.Things.Foods
{
    public class Sugar : Food
    {
        public static int Amount;

        protected override void Start()
        {
            base.Start();
            Amount++;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Amount--;
        }
    }
}
