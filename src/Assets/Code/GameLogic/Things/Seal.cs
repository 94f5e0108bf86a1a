/*
 * Drives a seal that swims in water and walks on ground above water level. Each physics step,
 * FixedUpdate casts a ray downward and sets Standing and the shared hit. UpdateSwimAnim,
 * OnAttemptToSwim, SetupDrag, ApplyGravity, TorqueRigid and RandomMovement read these to pick land
 * or water behaviour. On land the animated model is placed on the hit point and tilted to the
 * slope normal; in water it eases back to the local origin. Oxygen from the AirBreathing component
 * steers random dives and surfacing.
 */
using UnityEngine;
using System;
using Assets.Code.GameLogic;
using Assets.Code.Generic;
using Random= UnityEngine.Random;
using Assets.Code.GameLogic.Things;
using Assets.Code.GameLogic.Things.Abilities;
using Assets.Code.GameLogic.Things.Referencing;
using Assets.Code.GameLogic.Things.SpecialFishes;

namespace Assets.Code.GameLogic.Things
{
  public class Seal : Predator {
    AirBreathing breathing;
    bool Standing;
    float RandomTime;
    RaycastHit hit;

    protected override void Start()
    {
      base.Start();
      breathing = GetComponent<AirBreathing>();

      // Limits the OpenMouth clip to the hierarchy under the head's grandparent, so it can play
      // over the body clips without replacing them.
      Animation["OpenMouth"].AddMixingTransform(_head.transform.parent.parent);
    }

    protected override void Update()
    {
      base.Update();
      if (IsSwimming)
      {
        // Adds a yaw sway of cos(time × 5) × 200 degrees, about a 1.26 s cycle, or 50 degrees
        // under external control; the local player's seal is never eased toward it.
        Vector3 targetEuler = TargetRotation.eulerAngles;
        if (!IsContolledExternaly)
        {
          targetEuler.y += Mathf.Cos(Time.time * 5) * 200;
        }
        else
        {
          targetEuler.y += Mathf.Cos(Time.time * 5) * 50;
        }
        if (!IsMyPlayer)
        {
          TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.Euler(targetEuler), Time.deltaTime);
        }
      }
    }

    protected override void UpdateSwimAnim()
    {
      RandomTime -= Time.deltaTime;
      float blendSwim = !IsSwimming ? 0 : 0.25f + (Magnitude / MovemSpeed / MovemSpeed + (IsSprinting ? 0.5f : 0));

      if (Standing)
      {
        if (IsSwimming)
        {
          if(IsSprinting)
            Animation.CrossFade("Run-Stand", 0.3f);
          else
            Animation.CrossFade("Walk-Stand", 0.3f);
        }
        else
        {
          if (RandomTime < 0)
            Animation.CrossFade("Idle-Stand", 0.3f);
        }

        Quaternion rot = Quaternion.AngleAxis(TargetRotation.eulerAngles.y, hit.normal);
        Quaternion rot2 = Quaternion.FromToRotation(Vector3.up, hit.normal);

        Quaternion rotFinalna = rot * rot2;

        // Eases the model toward the ground hit point in local space, raised 0.3 × Scale, and
        // turns it onto the slope with the same 180° yaw offset that the swimming pose uses.
        Animation.transform.localPosition = Vector3.Lerp(Animation.transform.localPosition, transform.InverseTransformPoint(hit.point) + Vector3.up * 0.3f * Scale, Time.deltaTime);
        Animation.transform.rotation = Quaternion.Lerp(Animation.transform.rotation, rotFinalna * Quaternion.Euler(0, 180, 0), Time.deltaTime*3);
      }
      else
      {
        if(IsSwimming)
          Animation.CrossFade(!IsSprinting?"Walk-Swim":"Walk-SwimSprint", 0.3f);
        else
          Animation.CrossFade("Idle-Swim", 0.3f);

        Animation.transform.localPosition = Vector3.Lerp(Animation.transform.localPosition, Vector3.zero, Time.deltaTime);
        Animation.transform.localRotation = Quaternion.Lerp(Animation.transform.localRotation, Quaternion.Euler(0, 180, 0), Time.deltaTime);
      }

      // Example at Scale 1 and modifier 1: walking gives 1.5 / 1.333 = 1.125, running gives 3.5 /
      // 1.333 = 2.625, and idle gives 0, so the clips stop.
      float speed = ((IsSwimming ? 1.5f : 0) + (IsSprinting ? 2 : 0)) / (1 + Scale / 3) * SwimAnimSpeedModifier;
      Animation["Walk-Stand"].speed = speed;
      Animation["Run-Stand"].speed = speed;
      Animation["Walk-Swim"].speed = speed;
    }

    protected override void OnAttemptToSwim()
    {
      if (IsSwimming)
      {
        // Sprint multiplies by 2 × (0.5 + Energy) × scale clamped to 0.7–1.3, which is 2 at Energy
        // 0.5 and Scale 1; standing multiplies by 3 × Scale, swimming by 2.
        float force =
          DragBoost * GlobalFishSpeed * CurrentSpeed * (IsSprinting ? 2 * (0.5f + Energy) * Mathf.Clamp(_scale, 0.7f, 1.3f) : 1) *
          TotalSpeedModfier * (Standing ? 3 * Scale : 2);

        if (IsSprinting)
        {
          Energy -= force;
        }

        if (!Standing)
          rigidbody.AddRelativeForce(GoVector * force * FixedDeltaTime() * 500 * (1 - Slow),
            ForceMode.VelocityChange);

        
        if(Standing)
        {
          // The push on land is halved and, when walking, scaled by 0.36 again: at Scale 1 a
          // walking seal gets 3 × 0.5 × 0.36 = 0.54 of the base force. It is applied along the
          // model's backward axis because the model carries a 180° yaw.
          force *= 0.5f;
          if (!IsSprinting)
            force *= 0.36f;

          rigidbody.AddForce(Animation.transform.rotation * -Vector3.forward * force * FixedDeltaTime() * 500 * (1 - Slow),
          ForceMode.VelocityChange);
        }

      }
      else
      if (Standing && !RigidControll)
      {
        rigidbody.velocity *= 0.7f;
      }
    }

    protected override void SetupDrag()
    {
      float dragForce = Standing ? 1f : 0.75f;
      GetComponent<Rigidbody>().drag = dragForce * DragBoost;
      GetComponent<Rigidbody>().angularDrag = dragForce * DragBoost;
    }

    protected override void ApplyGravity()
    {
      if (!Standing && IsAboveWaterLevel && rigidbody != null)
      {
        rigidbody.AddForce(Vector3.down * 0.5f, ForceMode.VelocityChange);
      }
    }

    protected override void SeekFood()
    {
      base.SeekFood();
    }

    protected override void FixedUpdate()
    {
      base.FixedUpdate();
      // In a networked session only the instance with authority does the ground check; on the
      // others Standing and hit keep their last values.
      if (CustomNetworkManager.IsClient || CustomNetworkManager.IsServer)
      {
        if (!hasAuthority)
          return;
      }

      bool wasStanding = Standing;
      Standing = false;
      // The ray starts 1 unit above the body and reaches 1.5 × Scale, so at Scale 1 it finds
      // ground up to 0.5 below the centre.
      if (IsAboveWaterLevel && Physics.Raycast(transform.position + Vector3.up, Vector3.down, out hit, 1.5f * Scale, layerMask))
      {
        Standing = true;
      }

      // Ground more than 1.1 × Scale below the ray start, that is more than 0.1 below the centre
      // at Scale 1, pulls the seal down onto it.
      if (Standing && hit.distance > 1.1f * Scale)
      {
        rigidbody.AddForce(Vector3.down * 0.3f, ForceMode.VelocityChange);
      }

      // Radius and drag change only on a transition, so halving on landing and then doubling on
      // leaving brings back the original radius.
      if (wasStanding != Standing)
      {
        if (Standing)
          GetComponent<CapsuleCollider>().radius *= 0.5f;
        else
          GetComponent<CapsuleCollider>().radius *= 2f;
        SetupDrag();
      }

      if(Chance(20)&&!IsMyPlayer)
        IsSwimming = true;
    }

    protected override void DodgeObtacle()
    {
      RaycastHit hit;

      // 70 in 100 calls probe along forward plus a random offset, over a length of 2.5 × Scale + 1
      // + Magnitude, which is 5.5 at Scale 1 and Magnitude 2.
      if (UnityEngine.Random.Range(0f, 100f) < 70f &&
          Physics.Raycast(new Ray(Position, Forward + new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f))), out hit, 2.5f * Scale + 1 + Magnitude, layerMask))
      {
        Vector3 evasionDir = hit.normal;

        TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(evasionDir, Vector3.up), 10);
        TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(evasionDir, Vector3.down), 10);
      }
    }

    protected override void RotateToTargetFree()
    {
      if (RigidControll)
        return;
      rigidbody.angularVelocity = Vector3.zero;

      Vector3 euler = TargetRotation.eulerAngles;
      TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.Euler(new Vector3(euler.x, euler.y, 0)), 3 * Time.deltaTime * (!IsContolledExternaly ? 0.85f : 1f));

      rigidbody.MoveRotation(Quaternion.Lerp(rigidbody.rotation, TargetRotation, Time.deltaTime*5));
    }

    protected override void TorqueRigid()
    {
      float force = 1;

      // Ties torque to the gait: swim clip time modulo 3 gives 0 to under 3, and walk time modulo
      // 0.4 × 3 gives 0 to under 1.2.
      if (!Standing)
        force *= Animation["Walk-Swim"].time % 3;
      if (Standing)
        force *= Animation["Walk-Stand"].time % 0.4f * 3;


      if (Standing)
      {
        Vector3 euler = TargetRotation.eulerAngles;
        // Keeps the heading about the ground normal and tilts onto the slope.
        Quaternion slopeRotation = Quaternion.FromToRotation(Vector3.up, hit.normal);
        TargetRotation = Quaternion.AngleAxis(euler.y, hit.normal) * slopeRotation;
      }
      else
        TargetRotation = Quaternion.Lerp(TargetRotation, transform.rotation, FixedDeltaTime() * 2);

      if (Mathf.Abs(Vector3.Dot(Forward, TargetRotation * Vector3.forward)) > 0.3f)
        rigidbody.AddTorque(
          Vector3.Cross(transform.forward, TargetRotation * Vector3.forward) * force * 5 * DragBoost / Scale, ForceMode.VelocityChange);

      if (Mathf.Abs(Vector3.Dot(transform.up, TargetRotation * Vector3.up)) > 0.3f)
        rigidbody.AddTorque(
          Vector3.Cross(transform.up, TargetRotation * Vector3.up) * force * 5 * DragBoost / Scale, ForceMode.VelocityChange);
    }

    protected override void RandomMovement(float ACTION = 1)
    {
      base.RandomMovement(ACTION);

      if (!Standing && Chance(10))
      {
        Vector3 euler = TargetRotation.eulerAngles;
        
        // Low oxygen sets a pitch of -80°, nose up toward the surface; nearly full oxygen sets
        // 80°, a dive.
        if (breathing.Oxygen<0.3f)
        {
          TargetRotation = Quaternion.Euler(-80, euler.y, 0);
        }else
        if (breathing.Oxygen > 0.9f)
        {
          TargetRotation = Quaternion.Euler(80,  euler.y, 0);
        }
      }

      if (Standing && Chance(5))
      {
        TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(new Vector3(1024, 1024, 0) - Position), 15);
      }

    }
  }
}
