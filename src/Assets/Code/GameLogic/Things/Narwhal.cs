/*
 * A predator that adds surfacing and deep-water wandering to the base random movement, reading
 * oxygen from an AirBreathing component on the same object, which is fetched in Start and must be
 * present before RandomMovement runs. It allows only one egg.
 */
using Assets.Code.GameLogic.Things.SpecialFishes;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Code.GameLogic.Things
{
    public class Narwhal : Predator
    {
        public AirBreathing breathing;


        protected override void Start()
        {
            base.Start();
            breathing = GetComponent<AirBreathing>();
        }

        protected override void RandomMovement(float ACTION = 1)
        {
            base.RandomMovement(ACTION);

            if (Chance(10))
            {
                Vector3 euler = TargetRotation.eulerAngles;
                // Below 0.3 oxygen the target snaps to a steep -80° pitch (nose up in Unity's
                // convention), keeping its heading and dropping roll.
                if (breathing.Oxygen < 0.3f)
                    TargetRotation = Quaternion.Euler(-80, euler.y, 0);
            }
            if (Chance(30))
            {
                Vector3 euler = TargetRotation.eulerAngles;
                // Only below y = -10: a random pitch of -25 to +2 degrees, leaning upward, and a
                // yaw of ±30 degrees is blended toward looking at Home by 0.3 - RoamStrenght, then
                // applied halfway. Quaternion.Lerp clamps its weight, so a RoamStrenght of 0.3 or
                // more leaves only the random turn.
                if (Position.y < -10)
                    TargetRotation = Quaternion.Lerp(TargetRotation,
                        Quaternion.Lerp(
                            Quaternion.Euler(new Vector3(euler.x + Random.Range(-25f, 2f), euler.y + Random.Range(-30f, 30f), euler.z)),
                            Quaternion.LookRotation(Home - Position + Vector3.forward),
                            0.3f - RoamStrenght), 0.5f);
            }
        }

        #region UNET
        // ReSharper disable once UnusedMember.Local
        void UNetVersion(){}
		
        #endregion

        public override int MaxEggs
        {
            get { return 1; }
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
