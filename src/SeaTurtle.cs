/*
 * Drives a sea turtle that swims and, above water level, walks on ground. FixedUpdate's downward
 * ray sets IsWalking and the shared hit. The animation, thrust, drag, gravity and torque methods
 * read these to switch between a slope-aligned walk and free swimming. Thrust and turning rate are
 * scaled by the current clip time, so movement pulses with each stroke or step.
 */
using UnityEngine;
using System;
using Assets.Code.GameLogic;
using Assets.Code.GameLogic.Things;
using Assets.Code.GameLogic.Things.Abilities;
using Assets.Code.GameLogic.Things.Referencing;
using Assets.Code.Generic;
using Random = UnityEngine.Random;


public class SeaTurtle : Assets.Code.Things.Fish {
  bool IsWalking;
  RaycastHit hit;
  protected override void Update()
  {
    base.Update();
    if(IsSwimming)
    {
      // Adds a yaw sway of cos(time × 5) × 200 degrees, or 50 under external control, and eases
      // toward it only when the turtle is not the local player.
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
    // Example: swimming, not sprinting, with Magnitude 2 and MovemSpeed 2 gives 0.25 + 2 / 2 / 2 =
    // 0.75.
    float blendSwim = IsSwimming ? 0.25f+(Magnitude / MovemSpeed/MovemSpeed + (IsSprinting ? 0.5f : 0)) : 0;

    if (IsWalking)
    {
      Animation.Blend("Idle", 0);
      Animation.Blend("Swim", 0);

      // SwimSpeed closes 5 × deltaTime of the gap to the target blend each frame, which smooths
      // the change of clip weights.
      SwimSpeed += (blendSwim - SwimSpeed) * Time.deltaTime * 5;
      Animation.Blend("Walk", 1);
      Animation["Walk"].speed = ((IsSwimming ? 0.5f : 0) + (IsSprinting ? 0.5f : 0)) / (1 + Scale / 3) * SwimAnimSpeedModifier;

      var rot = Quaternion.AngleAxis(TargetRotation.eulerAngles.y, hit.normal);
      var rot2 = Quaternion.FromToRotation(Vector3.up, hit.normal);

      Quaternion rotFinalna = rot * rot2;


      // Sinks the model along the ground normal by 0.7 of the ray distance and tilts it to the
      // slope, keeping the model's -90° yaw offset.
      Animation.transform.localPosition = Vector3.Lerp(Animation.transform.localPosition, -hit.normal * hit.distance * 0.7f, Time.deltaTime);

      Animation.transform.rotation = Quaternion.Lerp(Animation.transform.rotation, rotFinalna * Quaternion.Euler(0f, -90f, 0f), Time.deltaTime);
    }
    else
    {
      bool holdsAction = Action!=null && Action.gameObject.activeSelf;


      Animation.Blend("Walk", 0);

      SwimSpeed += (blendSwim - SwimSpeed) * Time.deltaTime * 5;
      Animation.Blend("Idle", 1 - SwimSpeed);
      // Holding an active Action adds 0.75 to the swim weight, so the swim clip stays strong.
      Animation.Blend("Swim", SwimSpeed+(holdsAction?0.75f:0));

      Animation["Swim"].speed = (1 + SwimSpeed + (IsSprinting ? 2 : 0)) / (1 + Scale / 3) * SwimAnimSpeedModifier;
      
      Animation.transform.localPosition = Vector3.Lerp(Animation.transform.localPosition, Vector3.zero, Time.deltaTime);

      Animation.transform.localRotation = Quaternion.Lerp(Animation.transform.localRotation, Quaternion.Euler(0, -90, 0), Time.deltaTime);
    }
  }

  protected override void OnAttemptToSwim()
  {
    if (IsSwimming)
    {
      float force =
        DragBoost * GlobalFishSpeed * CurrentSpeed * (IsSprinting ? 2 * (0.5f + Energy) * Mathf.Clamp(_scale, 0.7f, 1.3f) : 1) *
        TotalSpeedModfier * (IsWalking?(3*Scale):1);

      if (IsSprinting)
      {
        Energy -= force;
      }

      if (!IsWalking)
        force *= Animation["Swim"].time % 3;
      // The walk factor is clamped to 0–1: a clip time of 0.5 gives 0.1 × 3 = 0.3, so thrust comes
      // in pulses through each step.
      if(IsWalking)
        force *= Mathf.Clamp01(Animation["Walk"].time % 0.4f * 3);

      rigidbody.AddRelativeForce(GoVector * force * FixedDeltaTime() * 500 * (1 - Slow),
        ForceMode.VelocityChange);
    }
  }

  protected override void SetupDrag()
  {
    // Walking drag of 4, against 0.75 for swimming, soon slows the turtle on land.
    float dragForce = IsWalking ? 4f : 0.75f;
    GetComponent<Rigidbody>().drag = dragForce * DragBoost;
    GetComponent<Rigidbody>().angularDrag = dragForce * DragBoost;
  }

  protected override void ApplyGravity()
  {
    if(!IsWalking)
      base.ApplyGravity();
  }

  protected override void FixedUpdate()
  {
    base.FixedUpdate();
    // In a networked session, an instance without authority skips the ground check, and IsWalking
    // keeps its last value.
    if (CustomNetworkManager.IsClient || CustomNetworkManager.IsServer)
    {
      if (!hasAuthority)
        return;
    }
    bool wasWalking = IsWalking;
    IsWalking = false;
    // The layer mask is layer 8 only. The ray reaches 1.7 × Scale and only counts while above
    // water level.
    if (IsAboveWaterLevel&&Physics.Raycast(transform.position, Vector3.down, out hit, 1.7f*Scale, layerMask))
    {
      IsWalking = true;
    }
    // Ground more than 0.7 × Scale below the centre pulls the turtle down by 1 unit of velocity
    // per step to keep it on the surface.
    if (IsWalking&&hit.distance>0.7f*Scale)
    {
      rigidbody.AddForce(Vector3.down, ForceMode.VelocityChange);
    }

    // The radius halves on landing and doubles on leaving, only when the state changes, so it
    // returns to its original value.
    if (wasWalking != IsWalking)
    {
      if(IsWalking)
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

    // Each offset is from -1 to 1, so the probe ray leans toward any side.
    if (UnityEngine.Random.Range(0f, 100f) < 70f &&
        Physics.Raycast(new Ray(Position, Forward + new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f))), out hit, 2.5f * Scale+1+Magnitude, layerMask))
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
    TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.Euler(new Vector3(euler.x, euler.y, 0)), 3 * Time.deltaTime*(!IsContolledExternaly?0.85f:1f));

    float force = 1;

    if (!IsWalking)
      force *= Animation["Swim"].time%3;
    if(IsWalking)
      force *= Animation["Walk"].time % 0.4f * 3;

    // At medium detail an extra slow lerp comes first. Then a step-limited turn follows, whose
    // degrees per frame scale with the clip-time factor and RotationSpeed.
    if(MediumDetail)
      rigidbody.MoveRotation(Quaternion.Lerp(rigidbody.rotation, TargetRotation, Time.deltaTime / 3));

    rigidbody.MoveRotation(Quaternion.RotateTowards(rigidbody.rotation, TargetRotation, Time.deltaTime * force * RotationSpeed));

  }

  protected override void TorqueRigid(){
    float force = 1;

    if (!IsWalking)
      force *= Animation["Swim"].time % 3;
    if(IsWalking)
      force *= Animation["Walk"].time % 0.4f * 3;


    if (IsWalking)
    {
      Vector3 euler = TargetRotation.eulerAngles;
      var rot2 = Quaternion.FromToRotation(Vector3.up, hit.normal);
      TargetRotation = Quaternion.AngleAxis(euler.y, hit.normal) * rot2;
    }
    else
      TargetRotation = Quaternion.Lerp(TargetRotation, transform.rotation, FixedDeltaTime()*2);

    // Torque acts only when the axes' dot product exceeds 0.3 in size, and it is divided by Scale.
    if (Mathf.Abs(Vector3.Dot(Forward, TargetRotation * Vector3.forward)) > 0.3f)
      rigidbody.AddTorque(
        Vector3.Cross(transform.forward, TargetRotation * Vector3.forward) * force * 5 * DragBoost / Scale, ForceMode.VelocityChange);

    if(Mathf.Abs(Vector3.Dot(transform.up, TargetRotation * Vector3.up))>0.3f)
      rigidbody.AddTorque(
        Vector3.Cross(transform.up, TargetRotation * Vector3.up) * force * 5 * DragBoost / Scale, ForceMode.VelocityChange);
  }

  protected override void RandomMovement(float ACTION = 1)
  {
    base.RandomMovement(ACTION);

    if (IsWalking && Chance(30))
    {
      // While walking, the turtle sometimes turns up to 15° toward the world point (1024, 1024,
      // 0).
      TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(new Vector3(1024, 1024, 0) - Position), 15);
    }
  }
}
