/*
 * CallOfBrotherhood is an active ability with a one-second cooldown that toggles leadership of the
 * entity's group. A leader hands the lead to another member, or leaves the group leaderless if it
 * is alone. A non-leader takes the lead permanently. The locally controlled entity gets a short
 * notification for each outcome, including having no group.
 */
using System;
using UnityEngine;
using Assets.Code.GameLogic.Things.Actions;

namespace Assets.Code.GameLogic.Things.Abilities.Extensions.Passives
{
	public class CallOfBrotherhood : Active
	{
		public GameObject GoAway;
		public GameObject Come;
		public override float Cooldown {
			get {return 1f;}
		}

		public CallOfBrotherhood()
		{
		}

		public override void Activate (LivingEntity e)
		{
			base.Activate (e);
			if (e.Group != null)
			{
				if (e.Group.Leader == e)
				{
					// Leader is reassigned for every other member in turn, so the last member
					// enumerated ends up as leader.
					if (e.Group.LivingEntityes.Count > 1)
					{
						foreach (var item in e.Group.LivingEntityes) 
						{
							if (item != e)
							{
								e.Group.Leader = item;
							}
						}
					}
					else
					{
						// A lone leader leaves the group leaderless and clears the permanent flag
						// that taking the lead set.
						e.Group.Leader = null;
                        e.Group.PermanentLeader = false;
					}

				    if (PlayerController.Instance != null && PlayerController.Instance.CurrentLivingEntity == e)
				    {
                        NotifyDialogue.ShowNotify("Gang: OFF", 1.5f); 
				    }
				}
				else
				{
					// Taking the lead sets PermanentLeader, which the solo branch above clears
					// again.
					e.Group.Leader = e; 
                    e.Group.PermanentLeader = true;
                    if (PlayerController.Instance != null && PlayerController.Instance.CurrentLivingEntity == e)
                    {
                        NotifyDialogue.ShowNotify("Gang: ON", 1.5f);
                    }
				}
			}
            else if (PlayerController.Instance != null && PlayerController.Instance.CurrentLivingEntity == e)
            {
                NotifyDialogue.ShowNotify("You don't have a gang.", 1.5f);
            }
		}

		private void Call(LivingEntity livingEntity, GameObject come)
		{
			var bubble = UnityEngine.Object.Instantiate(come).GetComponent<Bubble>();
			bubble.velocity = livingEntity.transform.forward * 5;
			bubble.transform.localScale = Vector3.zero;
			bubble.transform.position = livingEntity.Position;
			bubble.gameObject.SetActive(true);
			
		}
	}
}
