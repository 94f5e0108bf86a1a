/*
 * VisionProjector is an active ability with a 1.5 s cooldown. It cuts the entity to a tenth of its
 * current speed and spawns the InvisibleRadarProjector prefab as a child, five units above the
 * entity and facing down.
 */
using UnityEngine;
using Assets.Code.Things;
using Assets.Code.GameLogic.Things.Abilities.Extensions.Ultimates;

namespace Assets.Code.GameLogic.Things.Abilities.Extensions.Passives
{
	public class VisionProjector : Active 
	{
		public override float Cooldown
		{
			get { return 1.5f; }
		}
        public GameObject InvisibleRadarProjector;
		public VisionProjector()
		{
		}
		
		public override void Activate (LivingEntity e)
		{
			base.Activate (e);
			e.CurrentSpeed *= 0.1f;	
			var radar = GameObject.Instantiate(InvisibleRadarProjector.gameObject).GetComponent<Projector>();
			radar.transform.parent = e.transform;
			radar.transform.localScale = Vector3.one;
			// Parenting happens first, so position, scale and angles are set relative to the
			// entity.
			radar.transform.localPosition = Vector3.zero + Vector3.up*5;
			radar.transform.localEulerAngles = new Vector3(90, -360, -360);			
		}	        
    }
}
