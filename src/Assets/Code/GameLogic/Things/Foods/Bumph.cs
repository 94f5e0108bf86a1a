/*
 * A food that can hang from a spring joint, keeps a live count of its instances, and plays a
 * breaking sound when it dies. The sound's reach and the joint's anchor both follow its size. The
 * joint is added in Awake and exists only when CreateJoint is set before then, for example on the
 * prefab.
 */
using Assets.Code.GameLogic.Audio;
using Assets.Code.Things;
using UnityEngine;

namespace Assets.Code.GameLogic.Things.Foods
{
    public class Bumph : Food
    {
        /// <summary>
        /// Shared by all Bumphs: it goes up in Start and down in OnDestroy.
        /// </summary>
        public static int Amount;
        private SpringJoint joint;
        public bool CreateJoint;

        protected override void Awake()
        {
            base.Awake();

            if (CreateJoint)
            {
                joint = gameObject.AddComponent<SpringJoint>();
                joint.spring = 200;
                joint.damper = 1;
                joint.minDistance = 0.01f;
                joint.maxDistance = 0.05f;
                joint.breakForce = 12;
                joint.breakTorque = 12;
                joint.anchor = new Vector3(0, 0, -0.15f);
            }
        }

        protected override void Start()
        {
            base.Start();
            Amount++;
            // Runs when the inherited OnDeath event fires. The sound reaches 1 + 14 × Scale, so
            // Scale 0.5 gives 8.
            OnDeath += delegate
            {
                AudioSoundEffect effect = Audiomanager.Instance.PlaySoundEffect("BumphBreak",
                    transform.position,
                    1, false);

                effect.maxDistance = 1 + Scale*14;
            };
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Amount--;
        }

        public override float Scale
        {
            get { return _scale; }
            set
            {
                _scale = value;
                transform.localScale = Vector3.one*_scale;

                // The anchor grows with the scale: at Scale 2 the joint holds at (0, 0, -0.3)
                // instead of (0, 0, -0.15).
                if (joint != null && CreateJoint)
                    joint.anchor = new Vector3(0,0, -0.15f) * _scale;
            }
        }
    }
}
