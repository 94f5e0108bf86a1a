/*
 * An egg that grows to its hatch scale, waits a configured delay, shakes through ten hatch ticks
 * and then reveals its hatchling. After that, the egg removes itself after five seconds. Player
 * eggs skip most of the wait, become the player on hatching, and keep MyEnergy's egg count in step
 * through OnEnable, OnDisable and HatchAnimation. Physics makes the egg sink slowly and slows it
 * while it touches layer 8. GetMaterial keeps one tinted material per entity in a static cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Code;
using Assets.Code.GameLogic;
using Assets.Code.GameLogic.Audio;
using Assets.Code.GameLogic.UI;
using Assets.Code.Things.Extensions;
using UnityEngine;
using Random = UnityEngine.Random;

public class EggSphere : ActiveThing
{
    public float Magnitude { get; set; }

    public Type ToHatchAdultType { get; set; }

    public bool IsPlayersEgg { get; set; }

    private float TimeRatio = .1f;
    public Action OnHatch;
    public LivingEntity ToHatch;
    public float HatchScale = 1;
    private float _hatchTickDelay = 1;
    private int _hatchTicks;
    public bool IsPlayer;
    private bool hatched;
    private float _hatchDelay;
    private bool Stuck;
    static Dictionary<LivingEntity, Material> _materials;

    protected override void Update()
    {
        // Counts down the cooldown between hatch ticks.
        _hatchTickDelay -= Time.deltaTime;
        if (Scale > 10)
        {
            Destroy(gameObject);
        }
        // The hatch delay scales with HatchScale; for example, with a config HatchDelay of 2 and
        // HatchScale 1, an egg waits 20 seconds.
        if (Scale > HatchScale && !hatched && _hatchDelay > (AutoSerializedAsset<GameConfig>.Instance.HatchDelay * HatchScale * 10))
        {
            // Float Random.Range includes both ends. With HatchSpeed 0.4 the threshold is 97, so
            // about 3% of frames tick. Player eggs are not ticked here; they advance only through
            // calls to the public DoHatchTick.
            if (!IsPlayer && Random.Range(0f, 100f) > 95f + AutoSerializedAsset<GameConfig>.Instance.HatchSpeed * 5)
            {
                DoHatchTick();
            }
            if(_hatchTicks < 10)
            {
                return;
            }
            // The egg mesh is hidden and its first child, the hatch visual, is shown; `hatched`
            // stops this branch from running again.
            GetComponent<Renderer>().enabled = false;
            if (OnHatch != null) OnHatch();
            if (IsPlayer)
            {
                ToHatch.gameObject.AddComponent<PlayerController>();
            }
            transform.GetChild(0).gameObject.SetActive(true);
            StartCoroutine(HatchAnimation());
            hatched = true;
            if (IsPlayer)
            {
                Dialogue.CloseAll();
            }
        }
        else
        {
            if (Scale < HatchScale)
            {
                // Grows by 0.1 per second until it passes HatchScale.
                Scale += Time.deltaTime * TimeRatio;
            }
            _hatchDelay += Time.deltaTime;
            if (IsPlayer)
            {
                // Adds 60 per frame, so a player egg passes the delay almost at once.
                _hatchDelay += 60;
            }
        }
    }

    /// <summary>
    /// One clone of the egg's shared material per entity, tinted with the entity's eye skin colour
    /// and glowing at a quarter of that colour. If the lookup throws (for example, no Eye child),
    /// the clone is cached untinted.
    /// </summary>
    public Material GetMaterial(LivingEntity e)
    {
        if (_materials == null)
        {
            _materials = new Dictionary<LivingEntity, Material>();
        }

        if (!_materials.ContainsKey(e))
        {
            Material material = Instantiate<Material>(GetComponent<Renderer>().sharedMaterial);
            try
            {
                material.SetColor("_Color", e.GetComponentInChildren<Eye>().DefaultMaterial.GetColor("_skinColor"));
                material.SetColor("_EmissionColor", e.GetComponentInChildren<Eye>().DefaultMaterial.GetColor("_skinColor") * 0.25f);
            }
            catch (Exception)
            {

            }
            _materials.Add(e, material);
        }

        return _materials[e];
    }

    void OnEnable()
    {
        // IsPlayersEgg is cleared after the decrement, both here and in HatchAnimation, so one egg
        // is taken off the count only once.
        if (IsPlayersEgg)
        {
            MyEnergy.Instance.Eggs += 1;
        }
    }

    void OnDisable()
    {
        if (IsPlayersEgg)
        {
            MyEnergy.Instance.Eggs -= 1;
            IsPlayersEgg = false;
        }
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        if (rigidbody == null)
        {
            return;
        }

        rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
        if (!rigidbody.IsSleeping())
        {
            // Free eggs sink with a small constant acceleration. While in contact with layer 8,
            // velocity is damped by 10% each step.
            if (!Stuck)
            {
                rigidbody.AddForce(-Vector3.up / 10, ForceMode.Acceleration);
            }
            else
            {
                rigidbody.velocity *= 0.9f;
            }
        }
    }

    public void DoHatchTick()
    {
        // Counts only once the egg is grown and the cooldown has run out, then sets a new 0.1 to
        // 0.5 s cooldown. The int Random.Range(2, 3) always returns 2. The sound plays on 49% of
        // ticks, and on every tick for player eggs.
        if (Scale > HatchScale && _hatchTickDelay < 0)
        {
            _hatchTicks++;
            _hatchTickDelay = Random.Range(0.1f, 0.5f);
            GetComponent<Rigidbody>().AddForce(new Vector3(Random.Range(-1f, 1f), -0.5f, Random.Range(-1f, 1f)) * Random.Range(2, 3), ForceMode.Acceleration);
            if (Random.Range(0, 100) > 50 || IsPlayer)
            {
                Audiomanager.Instance.PlaySoundEffect("Hit_The_Ground", transform.position, 1.5f, false);
            }
        }
    }

    protected virtual void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.gameObject.layer == 8)
        {
            Stuck = true;
        }
    }

    protected virtual void OnCollisionExit(Collision collision)
    {
        if (collision.collider.gameObject.layer == 8)
        {
            Stuck = false;
        }
    }

    IEnumerator HatchAnimation()
    {
        if (IsPlayersEgg)
        {
            MyEnergy.Instance.Eggs -= 1;
            IsPlayersEgg = false;
        }
        yield return new WaitForSeconds(5f);
        Remove();
    }
}
