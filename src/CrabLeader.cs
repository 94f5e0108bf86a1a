/*
 * CrabLeader sets PassiveValue each fixed step to group size divided by 40. A ten-member group
 * gives 0.25, and having no group gives 0.
 */
using Assets.Code.GameLogic.Things.Abilities;
using Assets.Code.GameLogic.Things.Abilities.Extensions;

public class CrabLeader : Passive 
{
    public CrabLeader()
	{
	}
	
	public override void Apply(Assets.Code.LivingEntity e)
	{
		base.Apply (e);
		
		e.OnFixedUpdate += (f) =>
		{
            if (e.Group == null)
            {
                e.PassiveValue = 0;
            }
		    else
		    {
                e.PassiveValue = e.Group.LivingEntityes.Count/40f;
		    }
		};

        
	}
}
