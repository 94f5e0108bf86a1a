/*
 * Pop spends a little experience, or a level when experience is short, to spawn PrefabToSpawn at
 * the caster. The spawn joins the caster's group; if there is no group, one is created with the
 * caster as permanent leader.
 */
using Assets.Code.GameLogic.Things.Group;
using Assets.Code.Maps;

namespace Assets.Code.GameLogic.Things.Abilities.Extensions.Actives
{
    using Generic;
    using UnityEngine;

    public class Pop : Active
    {
        public LivingEntity PrefabToSpawn;

        public override float Cooldown
        {
            get { return 0.5f; }
        }

        public override void Activate(LivingEntity e)
        {
            base.Activate(e);

            var allow = false;

            // exp(25) is 25/2000 = 0.0125. With Experience 0.01 and Level 3, the cost is paid by
            // dropping to Level 2 and setting Experience to that level's requirement minus 0.0125.
            if ((e.Experience > exp(25)))
            {
                e.Experience -= exp(25);
                allow = true;
            }
            else if (e.Level >= 2)
            {
                e.Level -= 1;
                e.Experience = e.GetRequiredExp() - exp(25);
                allow = true;
            }

            // Entities not controlled externally always get the spawn, but the cost above is still
            // taken when it can be.
            if (!e.IsContolledExternaly)
            {
                allow = true;
            }

            if (allow)
            {
                var le = NpcGenerator.SpawnFinal(PrefabToSpawn, e.transform.position);

                if (e.Group == null)
                {
                    LivingEntityGroup.CreateGroup(e, le);
                    e.Group.PermanentLeader = true;
                    e.Group.DensityIntensity = 0.1f;
                    e.Group.Leader = e;
                }
                else
                {
                    e.Group.AddLivingEntity(le);

                    e.Group.Density = e.Group.LivingEntityes.Count*0.1f;
                }
            }
            else if (PlayerController.Instance != null && PlayerController.Instance.CurrentLivingEntity == e)
            {
                NotifyDialogue.ShowNotify("You don't have enough experience.", 1.5f);
            }
        }

        private float exp(int i)
        {
            return (float) i /2000;
        }
    }
}
