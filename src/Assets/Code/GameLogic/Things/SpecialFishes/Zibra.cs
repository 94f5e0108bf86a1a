/*
 * Mongo variant whose random sounds skip the local player's fish and play with ConsumeAction cast
 * on around the sound setup.
 */
using Assets.Code.GameLogic.Audio;
using UnityEngine;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public class Zibra : Mongo
    {
        protected override void DoRandomSound()
        {
            // The player's own fish stays silent.
            if(IsMyPlayer) return;
			if (this.RandomSound.Count > 0)
			{
                Cast(ConsumeAction, true);
				string clip = this.RandomSound[Random.Range(0, this.RandomSound.Count)].name;
				AudioSoundEffect audioSoundEffect = Audiomanager.Instance.PlaySoundEffect(clip, this.Position, Random.Range(0.4f, 0.6f), false);
				audioSoundEffect.Pitch = Random.Range(0.75f, 1f);
				// Hearing range grows with size: 15 units at Scale 1.
				audioSoundEffect.maxDistance = 5f + 10f * this.Scale;
				// Anger adds half its value to the random volume.
				audioSoundEffect.volume = Random.Range(0.5f, 1f) + this.Anger * 0.5f;
				// Parented at zero offset so the sound follows the fish.
				audioSoundEffect.transform.parent = this.transform;
				audioSoundEffect.transform.localPosition = Vector3.zero;
                Cast(ConsumeAction, false);
			}
		}
    }
}
