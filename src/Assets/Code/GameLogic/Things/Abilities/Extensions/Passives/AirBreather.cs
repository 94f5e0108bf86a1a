
/*
 * AirBreather treats PassiveValue as an air supply. It drains underwater and refills while the
 * Turtle's NeckHigh point is above the water level; running out deals self-damage.
 */
namespace Assets.Code.GameLogic.Things.Abilities.Extensions.Passives
{
    using SpecialFishes;
    using UnityEngine;
    using Generic;

    public class AirBreather : Passive
    {
        public float     delay = 5f;

        public override void Apply(LivingEntity e)
        {
            base.Apply(e);

            var nose = (e is Turtle) ? (e as Turtle).NeckHigh : null;

            var _gameplayDelay = 0f;
            e.OnFixedUpdate += f =>
            {
                _gameplayDelay -= f;
                // The drain is 1/300 per second, so a full supply lasts about 300 seconds. Above
                // water the gain is 2 per second, so a full refill takes half a second.
                e.PassiveValue -= f / 300;
                var point = nose.position.y;
                if (point > ActiveThing.WaterLevel)
                {
                    e.PassiveValue += f*2;
                }

                if (e.PassiveValue < 0.01f)
                {
                    // A locally driven entity gets a single 0.01 damage tick and a refill to 1,
                    // with an optional breath effect. An externally controlled one takes 0.01
                    // damage every step until its value rises again.
                    if (!e.IsContolledExternaly)
                    {
                        if (e.MediumDetail && _gameplayDelay <= 0f)
                        {
                            var fx = GFX.Instance.Spawn1("BreathEffect0", nose.position, Vector3.up);
                            fx.transform.parent = e.transform;
                        }

                        e.PassiveValue = 1f;
                    }
                    e.DealDamage(e, 0.01f, LivingEntity.DamageType.Normal);
                }
            };
        }
    }
}
