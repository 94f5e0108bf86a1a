/*
 * Attaches a grabbing or biting creature to its target with a physics joint and decides how long
 * the hold lasts. Both joint builders record the pair in each side's Bitten list, ask GetHitResult
 * where the joint should sit on each body, add the joint to the biter, slow a living target, and
 * start the biter's DestroyBite coroutine on the shared Map instance to end the hold. GetHitResult
 * casts a ray through the mouth toward the target and uses IsNiceHit to accept only colliders that
 * belong to the target's rigidbody hierarchy.
 */
using System.Collections.Generic;
using Assets.Code.GameLogic.Audio;
using Assets.Code.GameLogic.Things.Crabs;
using Assets.Code.GameLogic.Things.SpecialFishes;
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.Maps;
using Assets.Code.Things;
using UnityEngine;
using Graphics = Assets.Code.GameLogic.UI.Settings.Graphics;

namespace Assets.Code.GameLogic.Things.Actions
{
    public static class ActionUtils
    {
        /// <summary>
        /// Where a joint attaches. anchor is in the biter's local frame and connectedAnchor in the
        /// frame of the connected body; niceHit says the ray found a collider of the target, in
        /// which case rigidbody may be a child body rather than the target's own.
        /// </summary>
        public struct HitResult
        {
            public bool niceHit;
            public Vector3 anchor;
            public Vector3 connectedAnchor;
            public Rigidbody rigidbody;

        }

        /// <summary>
        /// Grabs with a spring instead of a hinge: the bodies are held within 0.1 units, the joint
        /// never breaks from force, collisions between the pair stay on, and the hold time is a
        /// fixed 10 seconds.
        /// </summary>
        public static void CreateTentacleJoint(Squid bitter, ActiveThing bittenThing, Assets.Code.Things.Extensions.Eater _eater, List<ActiveThing> Bitten, out Joint _joint, bool mediumDetail, ref Vector3[] randomVectors)
        {
            float minimalStrenght = 0.2f;

            float bittenTime = 10;

            Bitten.Add(bittenThing);
            bittenThing.Bitten.Add(bitter);

            var result = GetHitResult(bitter, bittenThing, _eater);


            _joint = bitter.gameObject.AddComponent<SpringJoint>();
            _joint.autoConfigureConnectedAnchor = false;
            _joint.anchor = result.anchor;
            _joint.enableCollision = true;
            _joint.connectedAnchor = result.connectedAnchor;
            _joint.axis = new Vector3(0.9f, 1f, 0.9f);
            (_joint as SpringJoint).minDistance = 0f;
            (_joint as SpringJoint).maxDistance = 0.1f;

            (_joint as SpringJoint).spring = 30f;
            _joint.breakForce = Mathf.Infinity;

            // Connects to the target's main rigidbody even when the ray hit a child body.
            _joint.connectedBody = bittenThing.rigidbody;

            var other = bittenThing as LivingEntity;

            if (other != null)
            {
                // Each grab cuts a living target's current speed by 10 percent, so 5 becomes 4.5,
                // and repeated grabs compound.
                other.CurrentSpeed *= 0.9f;
            }

            // An externally controlled biter holding food or a dead target gets no timed release
            // here. Otherwise any running release timer is stopped and a new DestroyBite of
            // bittenTime is started, so a fresh grip restarts the countdown.
            if ((bittenThing is Food || bittenThing.Dead) && bitter.IsContolledExternaly)
            {

            }
            else
            {
                if (bitter.bittenCoroutine != null)
                {
                    Map.Instance.StopCoroutine(bitter.bittenCoroutine);
                }
                bitter.bittenCoroutine = bitter.DestroyBite(bittenTime);
                Map.Instance.StartCoroutine(bitter.bittenCoroutine);
            }

            // Food that cannot be sucked in always gets the timed release, including the case
            // skipped just above.
            if (bittenThing is Food && (bittenThing as Food).CanBeSuckedIn == false)
            {
                if (bitter.bittenCoroutine != null)
                {
                    Map.Instance.StopCoroutine(bitter.bittenCoroutine);
                }
                bitter.bittenCoroutine = bitter.DestroyBite(bittenTime);
                Map.Instance.StartCoroutine(bitter.bittenCoroutine);
            }

            // Wound decals need graphics quality above 1 and a high-detail target. The projector
            // points from the mouth toward the target's center, and its size is the mouth's world
            // scale times its radius times a random 0.5 to 0.9.
            if (Graphics.Quality > 1 && bittenThing is LivingEntity)
            {
                var living = bittenThing as LivingEntity;
                if (living.HighDetail)
                {
                    living.WoundDecals.AddProjector((bittenThing.transform.position - _eater.transform.position).normalized, _eater.transform.position, _eater.transform.lossyScale * _eater.Radius *  Random.Range(0.5f, 0.9f), bitter.transform.up, -1);
                }
            }

            bitter.MouthStrenght = 0;
        }


        /// <summary>
        /// Holds a bite with a hinge whose swing range depends on mouth and skin, for a time
        /// computed from mouth type, species and target, and plays sounds and blood only when
        /// mediumDetail is set. Collision between the pair is off while held; the OnBreakForce
        /// handler turns it back on, clears both Bitten lists and stops the release timer.
        /// </summary>
        public static void CreateBiteJoint(LivingEntity bitter, ActiveThing bittenThing, Assets.Code.Things.Extensions.Eater _eater, List<ActiveThing> Bitten, out Joint _joint, bool mediumDetail)
        {
            float minimalStrenght = 0.2f;

            // Hold time starts at 3 seconds plus the biter's bonus. Multipliers apply first, then
            // the fixed additions below: a beak with no bonus holds 3 × 0.15 = 0.45 s, or 30.45 s
            // on an EggSphere.
            float bittenTime = 3f + bitter.BonusBiteHold;
            // Integer Random.Range excludes its upper bound, so one of Hit_1 to Hit_4 is picked.
            var biteSound = "Hit_" + Random.Range(1, 5);
            var volume = 0.5f;

            if (bitter.Mouth == ActiveThing.MouthType.Empty)
            {
                bittenTime *= 0.5f;
            }
            if (bitter.Mouth == ActiveThing.MouthType.Teeth && bittenThing.Skin == ActiveThing.SkinType.Leather)
            {
                volume += 0.3f;
            }

            if (bitter.Mouth == ActiveThing.MouthType.Beak)
            {
                bittenTime *= 0.15f;
                if (bittenThing.Skin == ActiveThing.SkinType.Plate)
                {
                    volume += 0.3f;
                }
                if (mediumDetail)
                {
                    var emptyHit = Audiomanager.Instance.PlaySoundEffect("HitEmpty", bittenThing.Position, 0.5f);
                    emptyHit.maxDistance = 4 + bitter.Scale * 5f;
                    emptyHit.Pitch = Mathf.Clamp((0.5f + bitter.AttackSpeed * 0.5f) / (bittenThing.Scale / bitter.Scale), 0.8f, 2f);
                    emptyHit.transform.parent = bittenThing.transform;
                }
            }

            if (bittenThing.Skin == ActiveThing.SkinType.Scale && bitter.Mouth == ActiveThing.MouthType.Teeth)
            {
                // Teeth on scales widen the hinge range: strength becomes -0.1, so the limits grow
                // from ±36 to ±49.5 degrees.
                minimalStrenght -= 0.3f;
                bittenTime *= 0.75f;
            }

            if (bittenThing.Skin == ActiveThing.SkinType.Plate && bitter.Mouth == ActiveThing.MouthType.Teeth)
            {
                // For a biter less than 0.6 larger, rolls of 51 to 99 replace the time with 0.7 s.
                // Every plate bite is then cut to a third, so that roll gives 0.7 × 0.33 = 0.231
                // s.
                if (bitter.Scale - bittenThing.Scale < 0.6f)
                    if (UnityEngine.Random.Range(0, 100) > 50)
                        bittenTime = 0.7f;
                bittenTime *= 0.33f;
            }

            if (bitter is PirateCrab)
            {
                if (bittenThing is PirateCoin || bittenThing is Rum)
                {
                    bittenTime = 999999;
                }
            }
            if (bitter is Crab)
            {
                bittenTime += 5f;
            }
            if (bitter is Megalograptus || bitter is CuttleFish)
            {
                bittenTime += 10;
            }

            if (bittenThing is EggSphere)
            {
                bittenTime += 30;
            }
            Bitten.Add(bittenThing);
            bittenThing.Bitten.Add(bitter);

            var result = GetHitResult(bitter, bittenThing, _eater);

            AudioSoundEffect audio;
            if (mediumDetail)
            {
                audio = Audiomanager.Instance.PlaySoundEffect(biteSound, bittenThing.Position, volume);
                audio.maxDistance = 4 + bitter.Scale * 5f;
                // Pitch rises with attack speed and falls as the target grows relative to the
                // biter, clamped to 0.8 through 2. With attack speed 1 on a target twice the
                // biter's scale, 1 / 2 = 0.5 is clamped to 0.8.
                audio.Pitch = Mathf.Clamp((0.5f + bitter.AttackSpeed * 0.5f) / (bittenThing.Scale / bitter.Scale), 0.8f, 2f);
                audio.transform.parent = bitter.transform;
            }

            if (bittenThing is LivingEntity)
            {
                if(mediumDetail)
                {
                    // OnDestroyJoint is assigned, not added to, so only the latest bite's blood
                    // effect runs. The null checks cover either creature being gone by then.
                    bitter.OnDestroyJoint = () =>
                    {
                        if (bittenThing == null || bitter == null)
                            return;

                        var blood = GFX.Instance.Spawn("BloodOP", bittenThing.transform.position + result.connectedAnchor, Quaternion.identity);
                        blood.transform.parent = bittenThing.transform;
                        if (result.niceHit == true)
                            blood.transform.localPosition = result.connectedAnchor;
                        else
                            blood.transform.localPosition = result.connectedAnchor * 0.5f;
                        // Blood grows with the size ratio: a biter twice the target's scale gives
                        // 1 + 2 × 0.5 = 2.
                        blood.transform.localScale = Vector3.one * (1 + bitter.Scale / bittenThing.Scale * 0.5f);
                        blood.transform.rotation = Quaternion.LookRotation(bitter.transform.position + result.anchor - (bittenThing.transform.position + result.connectedAnchor));                        
                    };
                }
            }

            _joint = bitter.gameObject.AddComponent<HingeJoint>();
            _joint.autoConfigureConnectedAnchor = false;
            _joint.anchor = result.anchor;
            _joint.connectedAnchor = result.connectedAnchor;
            _joint.axis = new Vector3(0.2f, 1f, 0.2f);
            (_joint as HingeJoint).useLimits = true;
            var lims = (_joint as HingeJoint).limits;
            // With the default strength of 0.2, the hinge may swing ±45 × 0.8 = ±36 degrees.
            lims.min = -45 * (1f - minimalStrenght);
            lims.max = 45 * (1f - minimalStrenght);
            (_joint as HingeJoint).limits = lims;
            _joint.breakForce = Mathf.Infinity;

            _joint.connectedBody = result.rigidbody;

            // The held pair's colliders stop colliding so they don't push against the joint; the
            // break handler restores this.
            Physics.IgnoreCollision(bitter.GetComponent<Collider>(), bittenThing.GetComponent<Collider>());
            bitter.OnBreakForce += () =>
            {
                if (bitter != null)
                {
                    Bitten.Remove(bittenThing);
                }
                if (bittenThing != null)
                    bittenThing.Bitten.Remove(bitter);

                if (bitter.bittenCoroutine != null)
                {

                    Map.Instance.StopCoroutine(bitter.bittenCoroutine);
                }

                // A target destroyed or eaten while held has no sound to make nor collision to
                // turn back on.
                if (bittenThing != null)
                {
                    var _audio = Audiomanager.Instance.PlaySoundEffect(biteSound, bittenThing.Position, 0.5f);
                    // The release sound carries further than the bite sound: at scale 1 it reaches
                    // 2 + 15 = 17 units instead of 9.
                    _audio.maxDistance =2f + bitter.Scale * 15f;
                    _audio.Pitch = Mathf.Clamp((0.5f + bitter.AttackSpeed * 0.5f) / (bittenThing.Scale / bitter.Scale), 0.8f, 2f);
                    _audio.transform.parent = bittenThing.transform;
                }

                // The biter keeps its current facing rather than turning back to a rotation set
                // before the bite.
                bitter.TargetRotation = bitter.transform.rotation;

                if (bittenThing != null)
                    Physics.IgnoreCollision(bitter.GetComponent<Collider>(), bittenThing.GetComponent<Collider>(), false);

            };

            var other = bittenThing as LivingEntity;

            if (other != null)
            {
                other.CurrentSpeed *= 0.9f;
            }

            if ((bittenThing is Food || bittenThing.Dead) && bitter.IsContolledExternaly)
            {

            }
            else
            {
                if (bitter.bittenCoroutine != null)
                {
                    Map.Instance.StopCoroutine(bitter.bittenCoroutine);
                }
                bitter.bittenCoroutine = bitter.DestroyBite(bittenTime);
                Map.Instance.StartCoroutine(bitter.bittenCoroutine);
            }

            if(bittenThing is Food &&(bittenThing as Food).CanBeSuckedIn == false)
            {
                if (bitter.bittenCoroutine != null)
                {
                    Map.Instance.StopCoroutine(bitter.bittenCoroutine);
                }
                bitter.bittenCoroutine = bitter.DestroyBite(bittenTime);
                Map.Instance.StartCoroutine(bitter.bittenCoroutine);
            }

            if (Graphics.Quality > 1 && bittenThing is LivingEntity)
            {
                var living = bittenThing as LivingEntity;
                if (living.HighDetail)
                {
                    living.WoundDecals.AddProjector((bittenThing.transform.position - _eater.transform.position).normalized, _eater.transform.position, _eater.transform.lossyScale * _eater.Radius * Random.Range(0.5f, 0.9f), bitter.transform.up, -1);
                }
            }
            bitter.MouthStrenght = 0;
        }

        /// <summary>
        /// The anchor is the mouth's offset from the biter, unrotated into the biter's frame and
        /// divided by its scale. The ray starts at the mouth's mirror point on the side away from
        /// the target, passes through the mouth toward the target for 20 units, and sees only layer
        /// 10. The first hit that IsNiceHit accepts supplies the body, plus an anchor 90 percent of
        /// the way from that collider's origin to the hit point.
        /// </summary>
        public static HitResult GetHitResult(LivingEntity bitter, ActiveThing bittenThing, Assets.Code.Things.Extensions.Eater _eater)
        {
            var result = new HitResult();

            var bitterPos = bitter.transform.position;
            var tPos = bittenThing.transform.position;
            var mPos = _eater.transform.position;

            result.anchor = (Quaternion.Inverse(bitter.transform.rotation) * (mPos - bitterPos) / bitter.Scale);

            result.rigidbody = bittenThing.rigidbody;

            RaycastHit[] raycastHits = Physics.RaycastAll(mPos - (tPos - mPos), (tPos - mPos), 20, 1 << 10); 

            foreach (var hit in raycastHits)
            {
                if (IsNiceHit(bittenThing, hit))
                {
                    result.niceHit = true;

                    result.rigidbody = hit.collider.attachedRigidbody;
                    result.connectedAnchor = (Quaternion.Inverse(hit.collider.transform.rotation) * ((hit.point - hit.collider.transform.position) * 0.9f) / bittenThing.Scale);
                    
                    break;
                }
            }

            // Without a nice hit, the anchor is the mouth's offset in the target's frame. Its unit
            // vector's x is pushed 0.3 further from zero and then rescaled, so offset (0.6, 0,
            // 0.8) becomes (0.9, 0, 0.8). An x of exactly 0 becomes -0.3.
            if (result.niceHit == false)
            {
                result.connectedAnchor = Quaternion.Inverse(bittenThing.transform.rotation) * ((mPos - tPos) * 1) / bittenThing.Scale;

                var magnitude = result.connectedAnchor.magnitude;
                result.connectedAnchor = result.connectedAnchor.normalized;

                //offset so it looks better
                result.connectedAnchor = new Vector3(result.connectedAnchor.x > 0 ? result.connectedAnchor.x + 0.3f : result.connectedAnchor.x - 0.3f, result.connectedAnchor.y, result.connectedAnchor.z) * magnitude;
            }

            return result;
        }

        /// <summary>
        /// A hit counts as on the target when the hit body, or one of up to six rigidbody ancestors
        /// above it, is the target's rigidbody. If the chain ends first, it falls back to comparing
        /// the hit body directly.
        /// </summary>
        private static bool IsNiceHit(ActiveThing bittenThing, RaycastHit hit)
        {
            // GetComponentInParent also checks the object itself, so this first step returns the
            // hit body; each next step searches from the body's parent.
            var rig = hit.collider.attachedRigidbody.GetComponentInParent<Rigidbody>();


            for (int i = 0; i < 6; i++)
            {
                if (rig != null)
                {
                    if (rig == bittenThing.rigidbody)
                        return true;

                    rig = rig.transform.parent != null ? rig.transform.parent.GetComponentInParent<Rigidbody>() : null;
                }
                else
                    break;
            }


            return hit.collider.attachedRigidbody == bittenThing.rigidbody;
        }
    }
}
