/*
 * In the editor outside play mode, removes this object's NetworkIdentity and then this component
 * itself.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RemoveNetworkIdentity : MonoBehaviour {
	// Use this for initialization
	void Start () {
		if ( Application.isPlaying == false ) {
			DestroyImmediate( GetComponent<UnityEngine.Networking.NetworkIdentity>() );
			DestroyImmediate( this );
		}
	}	
}
