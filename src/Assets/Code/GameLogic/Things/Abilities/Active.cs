/*
 * Base for active abilities. Apply hooks the entity's fixed update so ActiveCooldown counts down
 * by each step's delta, and it shows the active-ability UI for the local player. Activate restarts
 * that countdown from Cooldown.
 */
using UnityEngine;

namespace Assets.Code.GameLogic.Things.Abilities
{
    public abstract class Active : MonoBehaviour
    {
        public Texture2D Icon;

        public abstract float Cooldown { get; }

        [Multiline(3)] public string Description = "missing active description";

        public virtual void Apply(LivingEntity e)
        {
            e.OnFixedUpdate += f =>
            {
                e.ActiveCooldown -= f;
            };

            if (PlayerController.Instance != null && e == PlayerController.Instance.CurrentLivingEntity)
            {
                MyActive.Instance.gameObject.SetActive(true);
            }
        }

        public virtual void Activate(LivingEntity e)
        {
            e.ActiveCooldown = Cooldown;
        }
    }
}
