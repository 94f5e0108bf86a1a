/*
 * Tracks oxygen for an air-breathing creature. A coroutine checks every 0.5 s whether Nose is
 * above water level. If so it refills oxygen; if not it sometimes spawns a breath effect on a
 * timer. Update drains oxygen and hurts the local player once it runs out.
 */
using System.Collections;
using UnityEngine;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
  public class AirBreathing : MonoBehaviour
  {
    public LivingEntity entity;
    public Transform Nose;
    public float Oxygen = 1;
    public float Speed=1;
    public float delay = 5;


    void OnEnable()
    {
      StartCoroutine(CheckForNose(0.5f));
    }

    IEnumerator CheckForNose(float time)
    {
      while (this!=null)
      {
        yield return new WaitForSeconds(time);
        if (Nose.transform.position.y > ActiveThing.WaterLevel)
        {
          if (entity.MediumDetail && delay < 0)
          {
            delay = 7;
          }
          // One check at the surface adds 0.5 × 20 = 10, which the next Update clamps to 1, so a
          // single check refills fully.
          Oxygen += time*20;
        }else
        {
          if (delay < -5)
          {
            delay = UnityEngine.Random.Range(0f, 5f);

            GameObject breathEffect =
              GFX.Instance.Spawn1("BreathEffect1", Nose.position,
                Vector3.forward);
            breathEffect.transform.parent = entity.transform;
            breathEffect.transform.localScale = Vector3.one;
          }
        }
      }
    }

    public void Update()
    {
      delay -= Time.deltaTime;
      Oxygen = Mathf.Clamp(Oxygen, 0, 1);
      // At Speed 1 a full tank drains in 100 seconds.
      Oxygen -= Time.deltaTime / 100 * Speed;
      if (entity.IsMyPlayer && Oxygen < 0)
      {
        Oxygen += 0.01f;
        entity.DealDamage(entity, entity.MaxHealth / 30, LivingEntity.DamageType.Normal);
      }
    }
  }
}
