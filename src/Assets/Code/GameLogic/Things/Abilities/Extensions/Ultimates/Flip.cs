/*
 * Flip adds nothing to Ultimate and keeps its base behaviour.
 */
using UnityEngine;
using Assets.Code.Maps;

namespace Assets.Code.GameLogic.Things.Abilities.Extensions.Ultimates
{
	public class Flip : Ultimate 
	{
		public Flip()
		{
		}
	}
}
