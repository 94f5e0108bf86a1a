/*
 * Plays a gift's opening animation when a player's rigidbody collides with it, and grants a Steam
 * achievement three seconds later.
 */
using Assets.Code.Maps;
using Assets.Code.Things;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Code.GameLogic.Things
{
    public class ChristmasGift : MonoBehaviour
    {
        public SteamStatsAndAchievements.Achievement Achievement;
        void OnCollisionEnter(Collision collision)
        {
            // Setting enabled to false below makes the gift react only to the first player
            // collision.
            if (!enabled)
                return;
            if (collision.rigidbody == null)
                return;
            PlayerController player = collision.rigidbody.GetComponent<PlayerController>();
            if (player != null)
            {
                enabled = false;
                GetComponentInParent<Animation>().Play();
                // The achievement is checked here and again inside the delayed action, so one
                // earned during the wait is not granted twice. The coroutine runs on Map.Instance
                // rather than on this gift.
                if (!SteamStatsAndAchievements.IsAchieved(Achievement))
                {
                    Map.Instance.StartCoroutine(DelayAction(3f,()=> {
                        if(!SteamStatsAndAchievements.IsAchieved(Achievement))
                            SteamStatsAndAchievements.Achieve(Achievement);
                        }));
                }
            }
        }
        /// <summary>
        /// Runs the action after delay seconds; any exception from it is swallowed.
        /// </summary>
        public static System.Collections.IEnumerator DelayAction(float delay, System.Action action)
        {
            yield return new WaitForSeconds(delay);
            try
            {
                action();
            }
            catch (System.Exception)
            {

            }
        }
    }
}
