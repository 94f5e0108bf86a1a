/*
 * Gives predatory fish their hunting and group-defence behaviour. Start subscribes to the Bite
 * cast so that fish in view may flee. Taking or dealing damage rallies group mates through
 * HelpFriendsPls and may start a counter-hunt. FindTargetToEat falls back to scanning View for
 * prey that passes CanEatThisTing. StartHunting and EatTarget both refuse or drop hunts for
 * members straying more than 5 units from their group leader.
 */
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.Things;
using Assets.Code.GameLogic.Things.Actions;
using Assets.Code.Things.Foods;
using UnityEngine;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public abstract class Predator : Fish
    {
        /// <summary>
        /// Raised from 2 to 4 in Start when the game runs on Hard difficulty.
        /// </summary>
        private float RunUnderHP = 2f;

        protected Predator()
        {
        }

        protected override void Start()
        {
            base.Start();
            // The handler is added on each Start. On a Bite cast, every other fish in View that
            // ShouldGetScared(this) accepts switches to Escaping with this predator as the thing
            // to flee.
            OnCast += (type, b) =>
            {
                if (type == ThingAction.Type.Bite)
                {
                    for (int i = 0; i < View.thingsIn.Count; i++)
                    {
                        Fish fish = View.thingsIn[i] as Fish;
                        if (fish != null && fish != this && fish.ShouldGetScared(this))
                        {
                            fish.state = State.Escaping;
                            fish.TargetToEscape = this;
                        }
                    }
                }
            };
            if (Gameplay.Instance.Difficulty == Gameplay.Difficult.Hard)
            {
                RunUnderHP = 4f;
            }
        }

        #region DAMAGE

        public override void TakeDamage(float damage, LivingEntity Attacker, DamageType type)
        {
            base.TakeDamage(damage, Attacker, type);

            // Friends are rallied before the counter-hunt check, whatever the attacker's size.
            HelpFriendsPls(Attacker);

            // Health is read after base.TakeDamage has applied the hit. With Scale 1, an attacker
            // of scale 1.2 is hunted back. An attacker of scale 2 is hunted back only if its
            // health is lower.
            if (Attacker.Scale <= Scale * 1.3f || Attacker.Health < Health)
            {
                StartHunting(Attacker);
            }
        }

        public override void DealDamage(ActiveThing thing, float damage, DamageType type)
        {
            base.DealDamage(thing, damage, type);

            // Hits on Food are excluded so that eating does not send the group hunting.
            if (!(thing is Food))
            {
                HelpFriendsPls(thing);
            }
        }

        /// <summary>
        /// Attacks by a boss never rally the group. Each other non-null member hunts the attacker,
        /// except that one already killing a non-food target skips this when Chance(30) passes.
        /// </summary>
        private void HelpFriendsPls(ActiveThing Attacker)
        {
            if (Group != null)
            {
                if (Attacker is LivingEntity && (Attacker as LivingEntity).IsBoss)
                {
                    return;
                }

                foreach (LivingEntity friend in Group.LivingEntityes)
                {
                    if (friend == null ||
                        friend == this ||
                        (friend.state == State.Killing && !(friend.TargetToEat is Food) && Chance(30)))
                    {
                        continue;
                    }

                    friend.StartHunting(Attacker);
                }
            }
        }

        #endregion

        protected override void FindTargetToEat()
        {
            base.FindTargetToEat();

            // Runs only when base found nothing, and hunts the first qualifying prey in View
            // order.
            if (TargetToEat == null)
            {
                for (int i = 0; i < View.thingsIn.Count; i++)
                {
                    LivingEntity prey = View.thingsIn[i] as LivingEntity;
                    if (CanEatThisTing(prey))
                    {
                        StartHunting(prey);
                        break;
                    }
                }
            }
        }

        //ПРЕДИКАТ. ИМЕЕТ ЛИ СМЫСЛ ЕСТЬ ТОТ ИЛИ ИНОЙ ОБЬЕКТ.
        public virtual bool CanEatThisTing(LivingEntity thing)
        {
            // GetType compares exact runtime types, so two different Predator subclasses may eat
            // each other, while fish of the same class and bosses never are.
            if (thing == null || thing.GetType() == GetType() || thing.IsBoss)
            {
                return false;
            }

            if (thing is Baby)
            {
                Baby b = thing as Baby;
                // Babies whose adult form has this same type are spared.
                if (b.AdultFish.GetType() == GetType())
                {
                    return false;
                }
            }

            Vector3 RayDir = thing.Position - Position;
            float RayDis = RayDir.magnitude;
            // A ray towards the prey, as long as the gap to it, that hits anything on layerMask
            // counts as blocked sight.
            if (Physics.Raycast(new Ray(Position, RayDir.normalized), out var hit, RayDis, layerMask))
            {
                return false;
            }

            return true;
        }

        public override void Confront(ActiveThing other)
        {
            // While seeking food, edible living prey is hunted at once and base.Confront is
            // skipped.
            if (state == State.SeekingFood)
            {
                LivingEntity prey = other as LivingEntity;
                if (CanEatThisTing(prey))
                {
                    StartHunting(prey);

                    return;
                }
            }

            base.Confront(other);

            if (other is Food)
            {
                // Fish in the same group as the player's current entity never start hunting food
                // here.
                if (PlayerController.Instance != null && PlayerController.Instance.CurrentLivingEntity != null && PlayerController.Instance.CurrentLivingEntity.Group != null && PlayerController.Instance.CurrentLivingEntity.Group == Group)
                {
                    return;
                }

                // Multiplying out gives exp value > 5 × required exp. With required exp 100, food
                // must be worth more than 500.
                if (0.005f * other.GetExpValue() > GetRequiredExp() * 0.025f)
                {
                    StartHunting(other);
                }
            }
        }

        #region HUNT

        public override void StartHunting(ActiveThing t)
        {
            // Non-leader members farther than 5 units from their leader ignore new hunts.
            // Ungrouped fish and leaders always proceed.
            if (Group != null && Group.Leader != null && Group.Leader != this && Vector3.Distance(Position, Group.Leader.Position) > 5)
            {
                return;
            }

            // Random.Range(0, 100) yields 0–99, so values 51–99 (49 of 100) make prey under half
            // this scale flee.
            if (t is LivingEntity && t.Scale < Scale * 0.5f && Random.Range(0, 100) > 50)
            {
                (t as LivingEntity).state = State.Escaping;
                (t as LivingEntity).TargetToEscape = this;
            }
            base.StartHunting(t);
        }

        protected override void EatTarget()
        {
            // Stragglers drop their target when Chance(10) passes, yet base.EatTarget still runs
            // afterwards.
            if (Chance(10) && Group != null && Group.Leader != null && Group.Leader != this && Vector3.Distance(Position, Group.Leader.Position) > 5)
            {
                StopHunting(TargetToEat);
            }
            base.EatTarget();
        }

        public override bool ShouldGetScared(LivingEntity other)
        {
            bool result = base.ShouldGetScared(other);

            // For unit forward vectors, |a + b| > 1 means headings less than 120° apart. Predators
            // of similar size swimming roughly alongside therefore do not scare this fish.
            if (other is Predator && other.Scale < Scale * 1.3d && Vector3.Magnitude(Forward + other.Forward) > 1)
            {
                return false;
            }

            return result;
        }

        /// <summary>
        /// Editor-only gizmos: a red line to the target while Killing, and red path segments while
        /// FollowingPath.
        /// </summary>
        private void OnDrawGizmos()
        {
            if (state == State.Killing)
            {
                Gizmos.color = Color.red;
                if (TargetToEat != null)
                {
                    Gizmos.DrawLine(Position, TargetToEat.Position);
                }
            }

            if (state == State.FollowingPath)
            {
                Gizmos.color = Color.red;
                // Iterates Count − _currentPathNextID times from index 0, and draws segment i→i+1
                // only while i + 2 is below the path length.
                for (int i = 0; i < _currentPath.Count - _currentPathNextID; i++)
                {
                    if (i + 2 < _currentPath.Count)
                    {
                        Gizmos.DrawLine(_currentPath[i], _currentPath[i + 1]);
                    }
                }
            }
        }

        #endregion
    }
}
