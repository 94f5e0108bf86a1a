/*
 * A particle burst for sprint boosts. Emission is switched off whenever the object is enabled, and
 * Emit turns it on and schedules it off after the given number of seconds.
 */
using System.Collections;
using Assets.Code.GameLogic;
using UnityEngine;

namespace Assets.Code.GameLogic.Things.Extensions
{
    public class SprintBoostRenderer : DetailRenderer
    {
        public ParticleSystem PS;

        void OnEnable()
        {
            var em = PS.emission;
            em.enabled = false;
        }

        public void Emit(float time)
        {
            var em = PS.emission;
            em.enabled = true;

            // Stopping earlier coroutines cancels a pending shutoff, so emission ends time seconds
            // after the latest call: Emit(2) followed by Emit(1) half a second later stops at 1.5
            // s.
            StopAllCoroutines();
            StartCoroutine(DisableEmission(time));
        }

        IEnumerator DisableEmission(float time)
        {
            yield return new WaitForSeconds(time);
            var em = PS.emission;
            em.enabled = false;
        }
    }
}
