/*
 * When an enabled PirateCoin enters this trigger, the chest disables the coin and increments
 * CoinsDeposited on the local player's current entity, read as a PirateCrab.
 */
using Assets.Code;
using Assets.Code.GameLogic.Things.Crabs;


public class PirateChest : UnityEngine.MonoBehaviour {
    private void OnTriggerEnter(UnityEngine.Collider other)
    {
        if (other.attachedRigidbody.GetComponent<PirateCoin>() != null && other.attachedRigidbody.GetComponent<PirateCoin>().enabled)
        {
            // Disabling the coin makes later trigger entries fail the enabled check, so each coin
            // counts only once.
            other.attachedRigidbody.GetComponent<PirateCoin>().enabled = false;

            var p = PlayerController.Instance;

            if (p != null && p.CurrentLivingEntity != null)
                (p.CurrentLivingEntity as PirateCrab).CoinsDeposited++;
        }
    }
}
