using UnityEngine;
using NeoFurUnityPlugin;
using Assets.Code.GameLogic;
using Assets.Code.Generic;

public class NeoFurFix : MonoBehaviour {
	NeoFurAsset		furAsset;

	// Use this for initialization
	void Start () {
		furAsset = GetComponent<NeoFurAsset>();
	}
	
	// Update is called once per frame
	void Update () {
		if ( Monosingleton<InGameCamera>.Exists ) {
			furAsset.data.sceneCamera = InGameCamera.Instance.camera;
			// Hooks up the camera once it exists, then removes itself to stop polling.
			Destroy( this );
		}
	}
}
