using Assets.Code.GameLogic;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Assets.Code.Shaders {
	public class RenderAfterImageEffects : MonoBehaviour {
		public static Dictionary<object, RenderAfterImageEffects> 	Alls = new Dictionary<object, RenderAfterImageEffects>();
		object				key;
		Renderer			_renderer;
		
		void	Start() {
			key = new object();
			// A fresh object key gives every instance its own entry, which OnDestroy removes.
			Alls.Add( key, this );
			
			if ( InGameCamera.Instance == null ) {
				// With no camera yet, the draw and the subscription to water entries are retried
				// after 15 seconds.
				StartCoroutine( Later(15) );
			} else {
				DoIt();
			}
		}

		public void DoIt() {
			if ( _renderer == null ) {
				_renderer = GetComponent<Renderer>();
				_renderer.gameObject.layer = 12;
			}
			// Runs at start and again on every water entry.
			InGameCamera.CommandBufferAfterImageEffects.DrawRenderer( _renderer, _renderer.material );
		}

		void	OnEnable() {
			if ( InGameCamera.Instance != null )
				InGameCamera.Instance.OnEnterWater += OnEnterWater;
		}
		
		void	OnDisable() {
			if ( InGameCamera.Instance != null )
				InGameCamera.Instance.OnEnterWater -= OnEnterWater;
		}
		
		void	OnDestroy() {
			if ( key != null )
				Alls.Remove( key );
		}

		void	OnEnterWater () {
			DoIt();
		}

		IEnumerator Later ( float time ) {
			yield return new WaitForSeconds( time );
			// OnEnable ran before the camera existed, so the water entries are subscribed to now.
			OnEnable();
			DoIt();
		}
	}
}
