using UnityEngine;

/// <summary>
/// Repeats every 1/fps seconds, so 30 fps advances about every 0.033 s.
/// </summary>
[ExecuteInEditMode]
public class AnimatedProjector : MonoBehaviour
{
	
	public Texture2D[] frames;
	public float fps = 30;
	private int frameIndex;
	private Light cookieLight;
	
	// Use this for initialization
	void Start ()
	{
		cookieLight = GetComponent<Light> ();
		NextFrame ();
		InvokeRepeating ("NextFrame", 1 / fps, 1 / fps);
	}
	
	
	void NextFrame ()
	{
		// With no frames assigned there is nothing to show.
		if ( frames.Length == 0 )
			return;
		cookieLight.cookie = frames [frameIndex];
		frameIndex = (frameIndex + 1) % frames.Length;
	}
}
