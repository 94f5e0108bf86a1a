/*
 * Spins this transform about local X at 180 degrees per second times speed: 1 idle, 6 swimming, 11
 * sprinting, and slows the Bibos swim animation.
 */
using UnityEngine;

public class BibosRobotTail : MonoBehaviour {
	public Assets.Code.GameLogic.Things.SpecialFishes.Bibos	bibos;
	public float										speed = 1.0f;
	float												additiveRotation;

	// Use this for initialization
	void Start () {
		if ( bibos != null ) {
			bibos.SwimAnimSpeedModifier = 0.3f;
		}
	}
	
	void LateUpdate () {
		if ( bibos != null ) {
			speed = 1;
			if ( bibos.IsSwimming == true ) {
				speed += 5;
			}
			if ( bibos.IsSprinting == true ) {
				speed += 5;
			}
		}

		additiveRotation += Time.deltaTime*180*speed;
		transform.localEulerAngles = new Vector3( additiveRotation, 0, 0 );
	}
}
