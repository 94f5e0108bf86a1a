/*
 * A food that plays a "Breaking_Meat" sound where it dies. The sound reaches 3 + 7 × Scale, so
 * Scale 1 gives 10. Sardine, Shrimp and Insect inherit this.
 */
using Assets.Code.GameLogic.Audio;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Code.Things.Foods
{
    public class Meat : Food
    {
        protected override void Start()
        {
            base.Start();

            OnDeath += delegate
            {
                AudioSoundEffect effect = Audiomanager.Instance.PlaySoundEffect("Breaking_Meat",
                    transform.position, 0.5f, false);

                effect.maxDistance = 3 + Scale*7;
            };
        }
    }
}
