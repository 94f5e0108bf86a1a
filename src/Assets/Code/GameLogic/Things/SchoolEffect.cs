/*
 * Steers the fish in the inherited _spawned list as a loose school around this object. Each
 * physics step may pick a new shared target point and drops destroyed entries. Then every live,
 * enabled, undead member with a rigidbody has its velocity bent onto its facing, gets a small
 * forward push and is turned toward the target.
 */
using Assets.Code.Generic;
using Assets.Code.GameLogic.Things;
using Assets.Code.GameLogic.Things.Abilities;
using Assets.Code.GameLogic.Things.Foods;
using Assets.Code.Things;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Code.GameLogic.Things
{
  /// <summary>
  /// This effect basiclaly makes a bunch of sardines (or something else) swim in a relative to their parent
  /// direction. G E AR FX!
  /// </summary>
  public class SchoolEffect:PassiveSpawn
  {
    [Range(0, 1)]
    public float Speed=1;
    [Range(0, 1)]
    public float RotationSpeed=1;
    private Vector3 targetPosition;

    private void FixedUpdate()
    {
      // Random.Range with ints excludes 100, so only 96–99 pass: about 4 in 100 steps pick a new
      // target, within radius on each axis and never above water level.
      if (Random.Range(0,100)>95)
      {
        targetPosition = transform.position + new Vector3(Random.Range(-radius, radius), Random.Range(-radius, radius), Random.Range(-radius, radius));
        targetPosition.y = Mathf.Clamp(targetPosition.y, -99999, ActiveThing.WaterLevel);
      }

      _spawned.RemoveAll(food => food==null);
      for (int i = 0; i < _spawned.Count; i++)
      {
        if (_spawned[i] == null || !_spawned[i].enabled || (_spawned[i] as Sardine).IsDead||_spawned[i].rigidbody==null)
          continue;

        // Keeps 95% of the current speed but swings it onto the body's forward axis, so turning
        // redirects motion instead of letting the fish slide sideways.
        _spawned[i].rigidbody.velocity=Vector3.Lerp(_spawned[i].rigidbody.velocity, _spawned[i].rigidbody.transform.forward * 
          _spawned[i].rigidbody.velocity.magnitude*0.95f, Time.fixedDeltaTime*5);

        _spawned[i].rigidbody.AddRelativeForce(Vector3.forward * 0.95f*Speed);
        _spawned[i].rigidbody.MoveRotation(Quaternion.Lerp(_spawned[i].rigidbody.rotation,
          Quaternion.LookRotation(targetPosition - _spawned[i].rigidbody.position), Time.deltaTime * 2 * RotationSpeed));
      }
    }

    private void OnDrawGizmos()
    {
      Gizmos.color=new Color(0,1,0,0.5f);
      Gizmos.DrawSphere(transform.position, radius);
    }
  }
}
