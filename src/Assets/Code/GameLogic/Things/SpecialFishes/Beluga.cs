/*
 * A predator that breathes air through an AirBreathing component fetched at Start. Its roaming
 * adds two random nudges on top of the base movement. With 10% chance, when oxygen is below 0.3,
 * it pitches to -80 degrees, which in Unity's convention tips the nose steeply upward. With 30%
 * chance, when below y = -10, it blends toward a random heading mixed with the direction home. It
 * carries at most one egg.
 */
using UnityEngine;
using UnityEngine.Networking;
using Random = UnityEngine.Random;
using Assets.Code.Things;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public class Beluga : Predator
    {
        public AirBreathing breathing;

        protected override void Start()
        {
            base.Start();
            // RandomMovement reads breathing, so it depends on Start having run first.
            breathing = GetComponent<AirBreathing>();
        }

        protected override void RandomMovement(float ACTION = 1)
        {
            base.RandomMovement(ACTION);
            if (Chance(10f))
            {
                var angle = TargetRotation.eulerAngles;
                if (breathing.Oxygen < 0.3f)
                {
                    // Keeps the yaw but drops roll and replaces pitch outright rather than
                    // blending.
                    TargetRotation = Quaternion.Euler(-80f, angle.y, 0f);
                }
            }
            if (Chance(30f))
            {
                var angle = TargetRotation.eulerAngles;
                if (Position.y < -10f)
                {
                    // The pitch offset here is drawn from -25 to +2, and the result is halved
                    // toward the current rotation.
                    TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.Lerp(Quaternion.Euler(new Vector3(angle.x + UnityEngine.Random.Range(-25f, 2f), angle.y + UnityEngine.Random.Range(-30f, 30f), angle.z)), Quaternion.LookRotation(Home - Position + Vector3.forward), 0.3f - RoamStrenght), 0.5f);
                }
            }
        }

        public override int MaxEggs
        {
            get
            {
                return 1;
            }
        }

        private void UNetVersion()
        {
        }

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
