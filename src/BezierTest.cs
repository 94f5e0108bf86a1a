/*
 * Works out curved attack and escape waypoints between two transforms and draws them as gizmos so
 * the tuning sliders can be tried in the scene. GetAttackPoint bends a quadratic Bezier from
 * attacker to defender through a control point pushed to the defender's side, more as the attacker
 * comes from the front. GetEscapePoint steps the defender away from a point ahead of the attacker.
 */
using UnityEngine;

public class BezierTest : MonoBehaviour {
	public Transform			Attacker;
	public Transform			Defender;
	public Vector3				direction = Vector3.back;

	[Range( 0.1f,1 )]
	public float				t = 0.3f;

	public bool					animateA;
	public bool					animateD;

	[Range( 1,180 )]
	public float				AngleDivision = 180;

	[Range( 0.1f, 10 )]
	public float				DistanceDultiplication = 1f;

	[Range( 0.1f, 10 )]
	public float				ExtraAvoidance = 1f;


	public static Vector3		GetAttackPoint ( Transform	attacker, Transform defender, Vector3 attackDirection, float t = 0.3f, float angleDivision = 180f, float distanceDultiplication = 1f, float extraAvoidance = 10f )
	{ 
		Vector3		dir = defender.position - attacker.position;
		float		distance = 1+dir.magnitude;

		// With the default 180, div runs from 0 when the attacker is straight behind the defender
		// to 1 when it is dead ahead.
		float		div = Vector3.Angle( dir.normalized, defender.forward )/angleDivision;
		// True when the attacker is nearer the defender's right side, so the swerve goes to that
		// side.
		bool		right = Vector3.Distance( attacker.position, defender.position + defender.right ) < Vector3.Distance( attacker.position, defender.position - defender.right );

		distance *= distanceDultiplication*div;
		extraAvoidance *= div;

		float		mag = attackDirection.magnitude;
		// The blend moves from the rotated given direction toward a sideways push that shrinks as
		// t grows.
		attackDirection = Vector3.Lerp( defender.rotation*attackDirection.normalized, defender.right*(right ? 1-t : -(1-t)), Mathf.Abs( div ) );
		attackDirection *= mag;
		
		Vector3		lastpoint = defender.position + attackDirection*( extraAvoidance + distance*(1-t) );
		// Two nested lerps evaluate the quadratic Bezier at t: with div 0 the control point is the
		// defender, so t 0.3 lands 0.51 of the way from attacker to defender.
		return Vector3.Lerp( Vector3.Lerp( attacker.position, lastpoint, t ), Vector3.Lerp( lastpoint, defender.position, t ), t );
	}

	public static Vector3		GetEscapePoint ( Transform	defender, Transform attacker, float t = 0.3f, float angleDivision = 180f, float distanceDultiplication = 1f, float extraAvoidance = 10f )
	{
		Vector3		dir = defender.position - (attacker.position + attacker.forward*extraAvoidance*t);
		
		Vector3		attackDirection = dir.normalized;
		// The result lies t units from the defender, away from a point extraAvoidance times t
		// ahead of the attacker.
		return Vector3.Lerp( defender.position, defender.position + attackDirection, t );
	}

	void	OnDrawGizmos ()
	{
		if ( !Attacker || !Defender )
			return;

		Gizmos.color = Color.white;
		// Short segments from step+0.05 to step+0.1 draw each curve as a dashed line.
		for ( float step = 0; step < 1; step += 0.1f ) {
			Vector3		pos = GetAttackPoint( Attacker, Defender, direction, step+0.1f, AngleDivision, DistanceDultiplication, ExtraAvoidance );
			Gizmos.DrawLine( GetAttackPoint( Attacker, Defender, direction, step+0.05f, AngleDivision, DistanceDultiplication, ExtraAvoidance ), pos );
		}

		Gizmos.color = Color.yellow;
		for ( float step = 0; step < 1; step += 0.1f ) {
			Vector3		pos = GetEscapePoint( Defender, Attacker, step+0.1f, AngleDivision, DistanceDultiplication, ExtraAvoidance );
			Gizmos.DrawLine( GetEscapePoint( Defender, Attacker, step+0.05f, AngleDivision, DistanceDultiplication, ExtraAvoidance ), pos );
		}
		
		Gizmos.color = Color.red;
		Vector3		linePoint = GetAttackPoint( Attacker, Defender, direction, t, AngleDivision, DistanceDultiplication, ExtraAvoidance );
		Gizmos.DrawLine( Attacker.position, linePoint );
		if ( animateA ) {
			Attacker.transform.LookAt( linePoint );
			// Each gizmo redraw nudges the transform 0.02 toward the point, moving it in the
			// editor.
			Attacker.transform.position += Attacker.forward*0.02f;
		}

		Gizmos.color = Color.blue;
		linePoint = GetEscapePoint( Defender, Attacker, t, AngleDivision, DistanceDultiplication, ExtraAvoidance );
		Gizmos.DrawLine( Defender.position, linePoint );
		if ( animateD ) {
			Defender.transform.LookAt( linePoint );
			Defender.transform.position += Defender.forward*0.02f;
		}
	}

	static Vector3		DodgePoint ( Transform attacker, Transform defender )
	{
		// Returns a direction perpendicular to both vectors, not a position.
		return Vector3.Cross( defender.forward, attacker.up );
	}
}
