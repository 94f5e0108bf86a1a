/*
 * Two base components for creature abilities. A Passive or an Ultimate sits on a GameObject and is
 * hooked into a LivingEntity through Apply, which subclasses override to attach their behaviour.
 */
using UnityEngine;

namespace Assets.Code.GameLogic.Things.Abilities
{
	public abstract class Passive : MonoBehaviour
	{
		public Texture2D Icon;		
		[Multiline(3)]
		public string Description = "missing passive description";	
		/// <summary>
		/// Empty by default. Subclasses call it and then subscribe to the entity's events.
		/// </summary>
		public virtual void Apply(LivingEntity e)
		{

		}
	}
	public abstract class Ultimate : MonoBehaviour
	{
		public Texture2D Icon;		
		
		[Multiline(3)]
		public string Description = "missing active description";	

		public virtual void Apply(LivingEntity e)
		{
			// Only the locally controlled entity shows the ultimate UI.
			if (PlayerController.Instance != null && e == PlayerController.Instance.CurrentLivingEntity)
            {
                MyUltimate.Instance.gameObject.SetActive(true);
            }
		}

		public virtual void Activate(LivingEntity e)
		{
			
		}
		
		public virtual void Deactivate(LivingEntity e)
		{

		}
	}
}
