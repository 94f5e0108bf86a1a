/*
 * Grows the projector's orthographic size by five units per second of frame time.
 */
using UnityEngine;

public class RadarScript : MonoBehaviour 
{
	public Projector projector;
	private void Update()
	{
		
		projector.orthographicSize += Time.deltaTime*5;
	}
}
