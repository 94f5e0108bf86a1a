/*
 * Base for timed actions parented under a LivingEntity's eater. Start zeroes the clip speed, so
 * subclasses drive the animation by setting Progress. Setting Progress past the clip length calls
 * reset, which rewinds, clears the release flag and deactivates both the action and the eater.
 * Assigning Thing activates the eater again and frees any joint the owner holds.
 */
using UnityEngine;
using System;

namespace Assets.Code.GameLogic.Things.Actions
{
	[RequireComponent(typeof(Animation))]
	public class ThingAction : MonoBehaviour
	{
		public float _minimalLenght = 0.75f;

		public Type _Type;

		protected Animation anim;
		protected bool _continue;


		protected float _lenght; //lenght in seconds

		private LivingEntity _thing;

		protected virtual void Start()
		{
			anim = GetComponent<Animation>();
			anim[anim.clip.name].speed = 0;
		}

		protected virtual void FixedUpdate()
		{
		}

		protected virtual void LateUpdate()
		{
			_lenght += Time.deltaTime;
		}

		public virtual float Progress
		{
			get { return anim[anim.clip.name].time; }
			// Setting Progress samples the clip at once, so the pose follows Progress without the
			// clip playing.
			set {
				anim[anim.clip.name].time = value;
				anim.Sample();

				if (value > anim[anim.clip.name].length)
					reset();
			}
		}

		public virtual void reset()
		{
			_lenght = 0;
			// A value of 0 cannot pass the clip length, so this does not call reset again.
			Progress = 0;
			_continue = false;
			
			gameObject.SetActive(false);
			Thing._eater.gameObject.SetActive(false);
		}

		public LivingEntity Thing
		{
			get { return _thing; }
			set {
				// Only the first value is kept and triggers Setup. Later assignments keep the
				// stored owner but still run the rest of this setter.
				if (_thing == null) {
					_thing = value;
					Setup();
				}

				Thing._eater.gameObject.SetActive(true);

				if (Thing is Turtle)
					transform.localRotation = Quaternion.identity;

				if (Thing._joint != null) {
					if (Thing._joint.connectedBody != null) {
						var thingIn = Thing._joint.connectedBody.GetComponent<ActiveThing>();

						if (thingIn == null)
							thingIn = Thing._joint.connectedBody.GetComponentInParent<ActiveThing>();

						// Releases the bitten thing on both sides and lets the two colliders hit
						// each other again.
						Thing.Bitten.Remove(thingIn);
						thingIn.Bitten.Remove(Thing);

						UnityEngine.Physics.IgnoreCollision(Thing.GetComponent<Collider>(), thingIn.GetComponent<Collider>(), false);
					}

					if (Thing.bittenCoroutine != null)
						Thing.StopCoroutine(Thing.bittenCoroutine);

					Thing.DestroyJoint();
				}

			}
		}

		protected virtual void Setup()
		{
			if (Thing._eater == null)
				throw new Exception("Null Eater " + Thing);

			transform.parent = Thing._eater.transform;
		}

		protected virtual void OnDisable()
		{

		}

		public virtual void Continue()
		{
			_continue = true;
		}

		public bool IsCharging()
		{
			return !_continue;
		}

		public enum Type
		{
			Bite,
			FlatMouth,
			Beak,
			Eat,
			Claw,
			Punch,
			Drink,
			Swing,
			Harpoon,
			TentacleGrab
		}
	}
}
