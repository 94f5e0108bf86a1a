/*
 * Collects the nearby things an entity can reach. At play start it caches the lossy scale,
 * re-reads it on each Main.OnScale event, takes 1.2 times its sphere collider's radius and
 * disables the collider. FixedUpdate then, on about 71 of every 100 ticks, sweeps a sphere forward
 * along Main's facing. It refills thingsIn with the ActiveThing of each hit rigidbody other than
 * Main.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Code.Things.Extensions
{
	[ExecuteInEditMode]
	public class Eater : MonoBehaviour
	{
		public LivingEntity Main;

		private float radius;

		private float scale;

		private RaycastHit[] hits = new RaycastHit[10];
	
		public List<ActiveThing> thingsIn = new List<ActiveThing>(10);

	    public float Radius
	    {
	        get { return radius; }
	    }

	    void Start()
		{
			if(Application.isPlaying)
			{
				RecalculateScale(0);
				Main.OnScale += RecalculateScale;

				radius = GetComponent<SphereCollider>().radius;
				radius *= 1.2f;
				GetComponent<SphereCollider>().enabled = false;
			}
		}

		void RecalculateScale(float f)
		{
			scale = transform.lossyScale.x;
		}

		void FixedUpdate()
		{
			// The integer Range returns 0 to 99, so values 71 to 99 skip the scan and the list
			// keeps its previous contents.
			if(UnityEngine.Random.Range(0, 100) > 70)
				return;

			// The non-allocating cast leaves slots past its hit count untouched, so every slot is
			// first set to a sentinel distance; anything above 1000 below is treated as empty.
			for (int i = 0; i < hits.Length; i++)
			{
				hits[i].distance = 99999;
			}
		    if (thingsIn.Count > 0)
		    {
		        thingsIn.Clear();
		    }

			// The sphere has radius radius*scale and travels 1.5 times that distance, hitting only
			// layer 10 and including triggers; the direction comes from Main's local rotation.
			Physics.SphereCastNonAlloc(transform.position, radius*scale ,Main.transform.localRotation*Vector3.forward, hits, radius*scale*1.5f, 1 << 10, QueryTriggerInteraction.Collide);
			for (int i = 0; i < hits.Length; i++)
			{
				if(hits[i].distance > 1000) 
					continue;
			    Rigidbody rb = hits[i].rigidbody;
			    if (rb != null)
			    {
			        ActiveThing thing = rb.GetComponent<ActiveThing>();
                    if(thing != Main)
                        thingsIn.Add(thing);
			    }
			}
		}
	}
}
