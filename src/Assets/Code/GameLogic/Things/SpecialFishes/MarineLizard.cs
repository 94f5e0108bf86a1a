/*
 * Adds a swaying yaw while swimming and, for AI-driven instances, steers by the oxygen level of an
 * AirBreathing component fetched in Start. When networked, only the instance with authority runs
 * this steering.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    /// <summary>
    /// Lives in water and surfaces to breathe air when its oxygen runs low.
    /// </summary>
    public class MarineLizard : Predator
    {
        protected AirBreathing breathing;

        public MarineLizard()
            : base()
        {
        }

        protected override void Start()
        {
            base.Start();

            // FixedUpdate reads breathing.Oxygen every step, so the component must sit on the same
            // GameObject.
            breathing = GetComponent<AirBreathing>();
        }

        protected override void Update()
        {
            base.Update();

            if (IsSwimming && !IsAboveWaterLevel)
            {
                Vector3 euler = TargetRotation.eulerAngles;

                // Yaw is offset by a cosine of time at 5 radians per second, with an amplitude of
                // 50 degrees for AI and 10 when externally controlled, and the target eases toward
                // it.
                if (!IsContolledExternaly)
                    euler.y += Mathf.Cos(Time.time * 5f) * 50;
                else
                    euler.y += Mathf.Cos(Time.time * 5f) * 10;

                TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.Euler(euler), Time.deltaTime);
            }
        }

        protected override void FixedUpdate()
        {
            base.FixedUpdate();

            if (CustomNetworkManager.IsClient || CustomNetworkManager.IsServer)
            {
                if (!hasAuthority)
                    return;
            }

            if (!IsMyPlayer)
            {
                // Below 0.3 the state goes to Idle and the pitch turns toward -80 at 90 degrees
                // per second. Above 0.9 it levels toward 5 at 5 degrees per second. Between these
                // two values neither branch touches the target.
                if (breathing.Oxygen < 0.3f)
                {
                    this.state = State.Idle;

                    Vector3 euler = TargetRotation.eulerAngles;
                    this.TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.Euler(-80, euler.y, 0), Time.deltaTime * 90);
                    this.IsSwimming = true;
                }
                else if (breathing.Oxygen > 0.9f)
                {
                    Vector3 euler = TargetRotation.eulerAngles;
                    this.TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.Euler(5, euler.y, 0), Time.deltaTime * 5);
                    this.IsSwimming = true;
                }
            }
        }
        #region UNET Serialization/Deserialization

        void UNetVersion()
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
        #endregion
    }
}
