/*
 * Hinge axis and limits in degrees that AutoGenerateRagdoll reads per bone.
 */
using UnityEngine;

public class RagdollSettings : MonoBehaviour {
	public Vector3		axis = Vector3.forward;
	public Vector3		anglulars = Vector3.zero;
	public float		minangle = -45.0f;
	public float		angle = 45.0f;
}
