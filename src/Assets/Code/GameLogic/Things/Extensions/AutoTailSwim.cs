/*
 * Animates a chain of tail bones procedurally by pointing each bone at a point on a sine curve
 * trailing behind the owning LivingEntity; it also runs in the editor. LateUpdate advances the
 * wave phase from the entity's movement and eases a lagging rotation toward the body's, so the
 * tail bends on turns. It then aims each bone at GetSinPos for its cumulative distance along the
 * tail. OnEnable resets the lag and tracked points, and OnDrawGizmos draws the same curve for
 * inspection.
 */
using System;
using System.Collections.Generic;
using Assets.Code.GameLogic.Things.SpecialFishes;
using UnityEngine;

namespace Assets.Code.GameLogic.Things.Extensions
{
    [ExecuteInEditMode]
    public class AutoTailSwim : MonoBehaviour
    {
        public bool FlipToHorizontal;
        public int ChildCount = 1;
        public float Speed = 4;
        public float Stretch = 3;
        public float Width = 0.4f;
        public float Lenght = 3;
        public float DistanceOffset = 0.3f;
        public float LastTailDistance = 0.4f;
        [Range(0, 0.05f)]
        public float AutoSmooth = 0.01f;
        public bool BendAnimation = true;
        /// <summary>
        /// When true, the wave amplitude fades in and out with e.IsSwimming; otherwise it stays at
        /// full strength.
        /// </summary>
        bool _animateOnlyOnSwim = true;
        public bool TrackMovement;
        public float TrackStrenght = 0.75f;
        public Vector3 TrackedPositionTail;
        public Vector3 TrackedPositionCenter;
        public LivingEntity e;
        public bool Visualize;

        /// <summary>
        /// Phase of the sine wave, advanced each frame by forward movement.
        /// </summary>
        public float progress;
        public Vector3 Offset = Vector3.zero;
        public Vector3 Bend = Vector3.zero;
        public float DistanceScale = 1f;

        [Range(-1f, 1f)]
        public float ExtraTurn;

        /// <summary>
        /// Rotation that trails behind the body rotation; the far end of the tail blends toward it.
        /// </summary>
        private Quaternion _lastingRotation = Quaternion.identity;
        float _swimmingStrenght;
        /// <summary>
        /// Bone transforms and the spacing before each bone, matched by index; LateUpdate reads
        /// _distances[i] for _children[i].
        /// </summary>
        [SerializeField]
        List<Transform> _children;
        [SerializeField]
        List<float> _distances;
        [SerializeField]
        List<Quaternion> _initialRotaions;

        /// <summary>
        /// Registry of live tails: added in Start, removed in OnDestroy.
        /// </summary>
        static List<AutoTailSwim> allTails = new List<AutoTailSwim>();

        // Use this for initialization
        void Start()
        {
            e = GetComponentInParent<LivingEntity>();
            // These entity types, or BendAnimation off, get a wave that is always at full
            // strength.
            if(e is Shark || e is MarineLizard || e is Placoderm || !BendAnimation)
            {
                _animateOnlyOnSwim = false;
                _swimmingStrenght = 1f;
            }
            
            if(e != null)
            e.AddTail(this);

            allTails.Add(this);
        }

        // Update is called once per frame
        void LateUpdate()
        {
            if (e == null)
                return;

            if (_animateOnlyOnSwim)
            {
                // Eases the strength toward 1 while swimming and toward 0 otherwise, clamped to
                // 0..1 and smoothed by a lerp at 10 times deltaTime.
                _swimmingStrenght = Mathf.Lerp(_swimmingStrenght, Mathf.Clamp01(_swimmingStrenght + Time.deltaTime * (!e.IsSwimming ? -5 : 5) / e.Scale * e.Scale), Time.deltaTime * 10);
            }

            // The phase advances with forward input times movement magnitude, capped at 3 + Scale
            // / 3. It is divided by Scale clamped to 0.8..4, so larger bodies wave more slowly.
            if(!e.Dead)
            progress += (e.GoVector.z) * Time.deltaTime * Mathf.Clamp(e.Magnitude, 0, 3 + e.Scale / 3) * (Speed / Mathf.Clamp(e.Scale, .8f, 4));
            _lastingRotation = Quaternion.Lerp(_lastingRotation, e.transform.rotation, AutoSmooth + Time.deltaTime / 6 * (Speed / Mathf.Clamp(e.Scale, .8f, 4)) * (e.Magnitude * (1 - ExtraTurn)));
            float angle = Quaternion.Angle(_lastingRotation, e.transform.rotation);
            // Limits the lag to 140 degrees, so a sharp turn cannot fold the tail back on itself.
            if(angle > 140)
            {
                _lastingRotation = Quaternion.RotateTowards(_lastingRotation, e.transform.rotation, angle - 140);
            }
            // For example, DistanceOffset 0.3 and distances [0.5, 0.5] with LastTailDistance 0.4
            // aim the bones at 0.8 and 1.7. The last bone gets the extra reach.
            float total_distance = DistanceOffset;
            for (int i = 0; i < _children.Count; i++)
            {
                total_distance += _distances[i];

                if (i + 1 == _children.Count)
                {
                    total_distance += LastTailDistance;
                }
 
                // The Euler(-90, 90, 0) correction turns the look rotation onto the bone's own
                // axes.
                _children[i].transform.rotation = Quaternion.LookRotation(GetSinPos(total_distance) - _children[i].transform.position, e.transform.up) * Quaternion.Euler(-90, 90, 0);
            }

            if (TrackMovement)
            {
                // Smoothed points half a body length behind the entity and at the tail tip. They
                // follow faster as movement magnitude grows.
                TrackedPositionCenter = Vector3.Lerp(TrackedPositionCenter, transform.position - e.TargetRotation * Vector3.forward * e.Scale * 0.5f, Time.deltaTime * e.Magnitude / 3);
                TrackedPositionTail = Vector3.Lerp(TrackedPositionTail, _children[_children.Count - 1].transform.position, Time.deltaTime * e.Magnitude / 3);
            }
        }

        void OnDrawGizmos()
        {
            if (e == null)
                return;

            if (TrackMovement)
            {
                Gizmos.color = new Color(1, 0, 0, 0.75f);
                Gizmos.DrawCube(TrackedPositionCenter, Vector3.one * 0.1f);
                Gizmos.DrawCube(TrackedPositionTail, Vector3.one * 0.1f);
            }

            Gizmos.color = new Color(1, 1, 1, 0.5f);
            Vector3 pos = e.transform.position + Offset * e.Scale;
            // Samples the curve every 0.05 units up to Lenght in white. Green lines link
            // neighbouring bones and yellow lines go from each bone to its target point.
            for (float i = 0; i < Lenght; i += 0.05f)
            {
                Vector3 oldpos = pos;
                pos = GetSinPos(i);
                Gizmos.DrawLine(oldpos, pos);
            }

            float total_distance = DistanceOffset;
            for (int i = 0; i < _children.Count; i++)
            {
                Gizmos.color = Color.green;
                total_distance += _distances[i];
                if (i + 1 == _children.Count)
                {
                    total_distance += LastTailDistance;
                }
                if (i + 1 < _children.Count)
                {
                    Gizmos.DrawLine(_children[i].position, _children[i + 1].position);
                }
                Gizmos.color = Color.yellow;
                Gizmos.DrawLine(_children[i].position, GetSinPos(total_distance));
            }
        }

        void OnDestroy()
        {
            allTails.Remove(this);
        }

        void OnEnable()
        {
            if (e != null)
            {
                // Starts the lag at the target rotation so the tail does not swing round on
                // enable. Tracked points are seeded only in play mode.
                _lastingRotation = e.TargetRotation;
                if (TrackMovement)
                {
                    if (!Application.isPlaying)
                    {
                        return;
                    }
                    TrackedPositionCenter = transform.position - e.TargetRotation * Vector3.forward * e.Scale * 0.5f;
                    TrackedPositionTail = _children[_children.Count - 1].transform.position;
                }
            }

        }

        /// <summary>
        /// distance is given in unscaled units and multiplied by Scale. The point lies behind the
        /// entity at -distance, under a rotation blended from the body toward the lagging,
        /// Bend-adjusted rotation by (distance + ExtraTurn) / (Lenght * Scale). The sine offset
        /// grows linearly along the tail: at Scale 1, Lenght 3 and distance 1.5 it is half of Width
        /// * strength, which is 0.2 for the default width. FlipToHorizontal moves the wave from x
        /// to y.
        /// </summary>
        Vector3 GetSinPos(float distance)
        {
            distance *= e.Scale;
            Vector3 pos = Vector3.zero;
            if (FlipToHorizontal)
            {
                pos = e.transform.position + (e.transform.rotation * (Offset * e.Scale)) + Quaternion.Lerp(e.transform.rotation, _lastingRotation * Quaternion.Euler(Bend), ((distance + ExtraTurn) / (Lenght * e.Scale)))
                * new Vector3(0,
                Mathf.Sin(distance * Stretch / e.Scale - progress) * (Width * _swimmingStrenght) * e.Scale * (distance / (Lenght * e.Scale)),
                -distance);
            }
            else
            {
                pos = e.transform.position + (e.transform.rotation * (Offset * e.Scale)) + Quaternion.Lerp(e.transform.rotation, _lastingRotation * Quaternion.Euler(Bend), ((distance + ExtraTurn) / (Lenght * e.Scale)))
                * new Vector3(
                 Mathf.Sin(distance * Stretch / e.Scale - progress) * (Width * _swimmingStrenght) * e.Scale * (distance / (Lenght * e.Scale)),
                 0,
                 -distance);
            }
            return pos;
        }
    }
}
