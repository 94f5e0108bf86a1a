/*
 * On start, registers this hand with the nearest Crab on itself or a parent.
 */
using Assets.Code.GameLogic.Things;
using Assets.Code.GameLogic.Things.Crabs;
using UnityEngine;

public class CrabHand : MonoBehaviour
{
	void Start ()
	{
	    Crab crab = GetComponentInParent<Crab>();
	    if (crab != null)
	    {
	        crab.AddHand(this);
	    }
	}
}
