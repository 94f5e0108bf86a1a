/*
 * Adjusts a walkable marine lizard. Obstacle dodging is skipped while standing. While a joint
 * holds a connected body, each LateUpdate moves the joint anchor to the _eater point and bends the
 * jaw and head toward fixed poses.
 */
using UnityEngine;

using Assets.Code.GameLogic;
using Assets.Code.GameLogic.Things;
using Assets.Code.GameLogic.Things.Abilities;
using Assets.Code.GameLogic.Things.Referencing;
using Assets.Code.Generic;


namespace Assets.Code.GameLogic.Things.SpecialFishes
{
  public class Aigialosaurus:MarineLizardWalkable
  {
    protected override void DodgeObtacle()
    {
      if(Standing)
        return;
      base.DodgeObtacle();
    }

    protected override void LateUpdate()
    {
      if (_joint != null && _joint.connectedBody != null)
      {
        // Turns the world offset to _eater into local space and divides it by Scale to get the
        // anchor.
        _joint.anchor = Quaternion.Inverse(transform.rotation) *(_eater.transform.position- transform.position) / Scale;
        if (_jaw != null)
        {
          // The blend t is 0.3 plus 0.5 × how far the held body's x scale exceeds ours, capped at
          // 1; prey 0.4 larger gives 0.5.
          _jaw.transform.localRotation =
            Quaternion.Lerp(_jaw.transform.localRotation, Quaternion.Euler(new Vector3(0, 60, 0)),
              0.3f + 0.5f * Mathf.Clamp01(_joint.connectedBody.transform.localScale.x - _scale));
        }

        if (_head != null)
        {
          _head.transform.localRotation =
            Quaternion.Lerp(_head.transform.localRotation, Quaternion.Euler(new Vector3(0, -9, 0)),
              0.25f + 0.3f * Mathf.Clamp01(_joint.connectedBody.transform.localScale.x - _scale));
        }
      }
    }
  }
}
