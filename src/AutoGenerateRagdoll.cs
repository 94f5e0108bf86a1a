/*
 * Lets the editor build or strip a chain of ragdoll physics on a rigged model through two
 * inspector flags, since Update also runs in edit mode. The remove branch deletes joints, child
 * rigidbodies and non-trigger sphere colliders. The build branch calls ForceBuild, which runs the
 * recursive BuildChild on each direct child. Each bone with RagdollSettings, whether found, passed
 * in or created from its name, gets a sphere collider, a rigidbody and a hinge on the nearest
 * ancestor body, and bones without settings are passed over while their children still attach to
 * that ancestor.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class AutoGenerateRagdoll : MonoBehaviour
{
	public bool				build;
	public bool				remove;
	public float			Size = 0.5f;
	public bool			enableCollision;
	public bool			enableGravity;



	void Update ()
	{
		if ( remove ) {
			remove = false;
			List<Component> cs = new List<Component>();
			cs.AddRange( GetComponentsInChildren<Joint>() );
			cs.Add( GetComponent<ConfigurableJoint>() );
			cs.AddRange( GetComponentsInChildren<SphereCollider>() );
			cs.AddRange( GetComponentsInChildren<Rigidbody>() );
			// The root body is kept, since every hinge chain starts on it.
			cs.Remove( GetComponent<Rigidbody>() );

			for ( int i = 0; i < cs.Count; i++ ) {
				// Unity objects that are missing or already destroyed compare equal to null, so an
				// entry listed twice or a lookup that found nothing is passed over.
				if ( cs[i] == null ) continue;
				// Trigger sphere colliders survive the strip.
				if ( cs[i] is SphereCollider && (cs[i] as SphereCollider).isTrigger )
					continue;
				DestroyImmediate( cs[i] );
			}
		}

		if ( build )
			ForceBuild( 1.0f, GetComponent<Rigidbody>().mass, null );
	}

	void BuildChild ( float scale, Transform child, Rigidbody parent, float mass, RagdollSettings settings, Collider mainCollider )
	{
		if ( settings == null )
			settings = child.GetComponent<RagdollSettings>();
		// The collider center moves only for the jaw, 0.1 along negative X.
		Vector3 offsetCenter = Vector3.zero;
		if ( settings == null ) {
			if ( child.name == "Head" ) {
				settings = child.gameObject.AddComponent<RagdollSettings>();
				settings.axis = Vector3.up;
				settings.minangle = -10;
				settings.angle = 30;

			} else if ( child.name == "Jaw" ) {
				settings = child.gameObject.AddComponent<RagdollSettings>();
				settings.axis = Vector3.up;
				settings.minangle = 0;
				settings.angle = 45;
				offsetCenter = -Vector3.right * 0.1f;

			} else if ( child.name == "ChestFin" ) {
				settings = child.gameObject.AddComponent<RagdollSettings>();
				settings.axis = Vector3.up;
				settings.minangle = -5.0f;
				settings.angle = 5.0f;

			} else if ( child.name.StartsWith( "Chest" ) || child.name.StartsWith( "Low" ) || child.name.StartsWith( "Tail" ) ) {
				settings = child.gameObject.AddComponent<RagdollSettings>();
				settings.axis = Vector3.forward;
				settings.minangle = -15.0f;
				settings.angle = 15.0f;
			}
		}

		if ( settings != null ) {
			SphereCollider		sphereCollider = GetComp<SphereCollider>( child );
			sphereCollider.center = offsetCenter;
			sphereCollider.gameObject.layer = 14;
			
			Rigidbody		rigidbody = GetComp<Rigidbody>( child );
			rigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
			// A smaller scale raises these limits, so a scale of 0.5 gives 30 instead of 15.
			rigidbody.maxDepenetrationVelocity = 15.0f/scale;
			rigidbody.maxAngularVelocity = 15.0f/scale;
			// Each body takes half the mass passed in, and its children are passed 0.7 of it: with
			// a root mass of 10, a first-level bone weighs 5 and a second-level bone 3.5.
			rigidbody.mass = mass/2;
			rigidbody.useGravity = enableGravity;
			rigidbody.drag = 5;
			rigidbody.angularDrag = 5;
			rigidbody.interpolation = RigidbodyInterpolation.Interpolate;


			if ( mainCollider ) 
				Physics.IgnoreCollision( sphereCollider, mainCollider );

			// The hinge sits on the parent and connects to this child, so a body holds one hinge
			// for each of its direct ragdoll children; a build again reuses it.
			HingeJoint	joint = System.Array.Find( parent.GetComponents<HingeJoint>(), h => h.connectedBody == rigidbody );
			if ( joint == null )
				joint = parent.gameObject.AddComponent<HingeJoint>();

			rigidbody.isKinematic = false;
			sphereCollider.radius = Size*scale;
			joint.enableCollision = enableCollision;
			joint.connectedBody = rigidbody;
			joint.useLimits = true;
			joint.limits = new JointLimits() { max = settings.angle, min = settings.minangle };
			joint.useSpring = true;
			joint.spring = new JointSpring() { damper = 10.0f, spring = 0.5f };
			joint.axis = settings.axis;
			joint.enablePreprocessing = false;

			// Later descendants hinge to this body; with no settings the parent stays the ancestor
			// body.
			parent = rigidbody;
		}

		for ( int i = 0; i < child.childCount; i++ ) {
			Transform		t = child.GetChild( i );
			// Settings are cleared so each descendant uses its own component or name.
			BuildChild( scale, t, parent, mass*0.7f, null, mainCollider );
		}
	}

	/// <summary>
	/// Returns the existing component, or adds one so a rebuild reuses earlier parts.
	/// </summary>
	T			GetComp<T> ( Transform tra ) where T : Component
	{
		T		comp = tra.GetComponent<T>();
		if ( comp == null )
			comp = tra.gameObject.AddComponent<T>();

		return comp;
	}

	/// <summary>
	/// Public entry, also used outside Update; every sphere ignores collisions with mainCollider
	/// when one is given.
	/// </summary>
	public void ForceBuild ( float scale, float mass, Collider mainCollider )
	{
		build = false;

		Rigidbody	parent = GetComponent<Rigidbody>();
		for ( int i = 0; i < transform.childCount; i++ ) {
			Transform	t = transform.GetChild( i );
			BuildChild( scale, t, parent, mass, null, mainCollider );
		}
		
	}
}
