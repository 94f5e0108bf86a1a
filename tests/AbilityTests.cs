/*
 * Tests that check creature abilities on a live map: actions, passives, actives and ultimates,
 * triggered by simulated key presses or by calling an ability directly on an NPC. The constructor
 * builds a fresh map and steps one frame for each test. Creatures then come from Spawn, which uses
 * either a registered prefab or one built by With with an extra ability part. Hold presses a bound
 * key for a set number of frames, and the test then checks health, meters, cooldowns, groups and
 * HUD gauges. Expected damage is recomputed from LivingEntity.CalculateDamage and DamageStat, so
 * the assertions follow the game's own formula, and every test ends by asserting that the engine
 * logged no errors.
 */
using System;
using System.Linq;
using Assets.Code;
using Assets.Code.GameLogic.Things;
using Assets.Code.GameLogic.Things.Abilities;
using Assets.Code.GameLogic.Things.Abilities.Extensions.Actives;
using Assets.Code.GameLogic.Things.Abilities.Extensions.Passives;
using Assets.Code.GameLogic.Things.Abilities.Extensions.Ultimates;
using Assets.Code.GameLogic.Things.Actions;
using Assets.Code.GameLogic.Things.Crabs;
using Assets.Code.GameLogic.Things.Group;
using Assets.Code.GameLogic.Things.SpecialFishes;
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.Maps;
using Assets.Code.Things;
using Assets.Code.UI.Settings;
using Cubiquity;
using Example;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>Actions, passives, actives and the ultimate of creatures on a map, by the player's
    /// keys and by NPCs.</summary>
    public class AbilityTests : World
    {
        /// <summary>
        /// This is the default spawn point: half of Maps.Size on x and z, 10 units down. Prey,
        /// mates and rocks are placed at offsets from it.
        /// </summary>
        private static readonly Vector3 Middle = new Vector3(Maps.Size / 2, -10f, Maps.Size / 2);

        /// <summary>
        /// xUnit makes a new instance for each test, so every test starts from a newly mapped scene
        /// that has already run one frame.
        /// </summary>
        public AbilityTests()
        {
            Maps.Map();
            Engine.Step();
        }

        private static LivingEntity Prefab(Type species)
        {
            // The match is on the exact runtime type, so a subclass of the species does not count.
            // First throws InvalidOperationException if no registered creature matches.
            return Maps.Creatures.First(c => c.GetType() == species);
        }

        /// <summary>A prefab of the species as the example builds it, with one more ability part.</summary>
        private static LivingEntity With(Type species, Type ability, Action<Component> set = null)
        {
            // The prefab is built through Engine.BuildAsset, so the result is an asset that Spawn
            // can instantiate like a normal prefab. The ability sits on a child part named after
            // its type. The `as` casts let the part take only the slot it fits. A part that is
            // none of Passive, Active or Ultimate leaves all three slots as the species had them.
            return Engine.BuildAsset(() =>
            {
                LivingEntity entity = Maps.Creature(species).GetComponent<LivingEntity>();
                Component part = Setup.Part<Transform>(entity, ability.Name).gameObject.AddComponent(ability);
                // The callback runs before the slots are assigned, so callers can fill fields the
                // ability needs first, such as Pop's PrefabToSpawn or VisionProjector's radar
                // part.
                set?.Invoke(part);
                entity.Passive = part as Passive ?? entity.Passive;
                entity.Active = part as Active ?? entity.Active;
                entity.Ultimate = part as Ultimate ?? entity.Ultimate;
                return entity.gameObject;
            }).GetComponent<LivingEntity>();
        }

        /// <summary>A creature spawned as the NPC generator spawns one; the player's takes the controller.</summary>
        private static LivingEntity Spawn(LivingEntity prefab, bool player, Vector3? at = null, float scale = 1f)
        {
            // The at and scale arguments go straight to SpawnFinal, and at falls back to Middle
            // when null.
            LivingEntity entity = NpcGenerator.SpawnFinal(prefab, at ?? Middle, false, scale);
            if (player)
                entity.gameObject.AddComponent<PlayerController>();
            return entity;
        }

        /// <summary>A trout of half size just before the creature's mouth.</summary>
        private static LivingEntity Prey(LivingEntity hunter)
        {
            // The prey is placed 0.4 units ahead of the hunter's _eater along its forward axis, at
            // scale 0.5, so it is within reach of the mouth action from the first frame.
            return Spawn(Prefab(typeof(Trout)), false, hunter._eater.transform.position + hunter.transform.forward * 0.4f, 0.5f);
        }

        /// <summary>
        /// The key is looked up through the player's current binding, so a test still works after a
        /// rebind. It is released only after Engine.Run, so it stays down for exactly `frames`
        /// frames. The tests use 3 frames for a tap and 30 for a held action.
        /// </summary>
        private static void Hold(Controls.Setting setting, int frames)
        {
            KeyCode key = (KeyCode)Controls.Instance.Get(setting);
            Input.SetKey(key, true);
            Engine.Run(frames);
            Input.SetKey(key, false);
        }

        /// <summary>
        /// This mirrors the game's damage: CalculateDamage of the attacker's scale, times the
        /// caller's factor, times DamageStat. Example: the sword test passes 5 × 0.5 = 2.5 for a
        /// sword meter of 0.5.
        /// </summary>
        private static float Damage(LivingEntity attacker, float multiplier)
        {
            return LivingEntity.CalculateDamage(attacker.Scale) * multiplier * attacker.DamageStat;
        }

        /// <summary>The full width of a HUD gauge, as the HUD prefab holds it.</summary>
        private static float FullWidth<T>() where T : Component
        {
            // The width is read from the HUD prefab loaded from Resources, not from the live
            // widget, so it stays the unscaled full width even after the live bar has shrunk.
            // Inactive children are searched too. T must have a public field named "slided";
            // otherwise GetField returns null and the call fails with a null reference.
            T widget = Resources.Load<GameObject>("#UICamera").GetComponentInChildren<T>(true);
            return ((tk2dSlicedSprite)typeof(T).GetField("slided").GetValue(widget)).dimensions.x;
        }

        [Theory]
        [InlineData(typeof(Shark), ThingAction.Type.Bite)]
        [InlineData(typeof(MantisShrimp), ThingAction.Type.Punch)]
        [InlineData(typeof(Squid), ThingAction.Type.TentacleGrab)]
        public void ActionKeyCastsTheSpeciesDamageActionOnWhatIsInItsMouth(Type species, ThingAction.Type action)
        {
            LivingEntity player = Spawn(Prefab(species), true);
            LivingEntity prey = Prey(player);
            // Two frames let both spawned creatures settle before the key goes down.
            Engine.Run(2);

            // A 30-frame hold of Action1 starts the species' action, whose _Type is checked
            // against the theory's expected action.
            Hold(Controls.Setting.Action1, 30);
            Assert.Equal(action, player.Action._Type);
            Engine.Run(60);

            // A bite or punch takes the damage of the attacker's size through the prey's skin; a
            // grab holds it unhurt. The action is put away when its clip has run.
            float defence = LivingEntity.CalculateDefence(prey.Skin, player.Mouth, player, prey, player.transform.forward);
            // The defence factor comes from the prey's skin, the player's mouth and the facing
            // direction. A bite or punch must take off exactly Damage(player, defence), while a
            // grab leaves MaxHealth unchanged.
            Assert.Equal(prey.MaxHealth - (action == ThingAction.Type.TentacleGrab ? 0f : Damage(player, defence)), prey.Health, 5);
            // BittenInto is set to the prey for a bite or a grab, but not for a punch.
            Assert.Equal(action != ThingAction.Type.Punch, player.BittenInto == prey);
            Assert.False(player.Action.gameObject.activeSelf);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void AlcoholismDrivesThePirateCrabsDamageAndMyPassiveShowsItsMeter()
        {
            LivingEntity crab = Spawn(Prefab(typeof(PirateCrab)), true);
            // The test treats 60 frames as one second, as the Fugu test also does.
            Engine.Run(60);

            // Half full at the start, drained by 1/120 a second; damage is its base times 1 + 3 x meter.
            Assert.InRange(crab.PassiveValue, 0.5f - 1.1f / 120, 0.5f - 0.9f / 120);
            // At a meter of about 0.4917, damage is about 2.475 times the prefab's DamageStat.
            Assert.Equal(Prefab(typeof(PirateCrab)).DamageStat * (1 + 3 * crab.PassiveValue), crab.DamageStat, 5);
            Assert.True(MyPassive.Instance.gameObject.activeSelf);
            Assert.False(MyActive.Instance.gameObject.activeSelf);
            // The passive gauge is the meter times the prefab's full width, so a meter of 0.49
            // shows a bar at 49% of that width.
            Assert.Equal(crab.PassiveValue * FullWidth<MyPassive>(), MyPassive.Instance.slided.dimensions.x, 3);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void AHoldFishsWiggleOfAWholeSecondHurtsWhatItHolds()
        {
            // The species' prefab is built with an extra Hold ability part.
            Fish shark = (Fish)Spawn(With(typeof(Shark), typeof(Hold)), true);
            LivingEntity prey = Prey(shark);
            Engine.Run(2);
            Hold(Controls.Setting.Action1, 30);
            // The bite may latch a little after the key is released, so the test waits up to 60
            // more frames for it.
            Assert.True(Engine.RunUntil(() => shark.BittenInto == prey, 60));
            // The value 1 − BonusWiggle is what makes up the whole second of wiggle named in the
            // test.
            shark.Wiggle(1f - shark.BonusWiggle);
            // Health is read after the wiggle starts, so only loss within the next 30 frames
            // counts.
            float health = prey.Health;
            Engine.Run(30);
            Assert.True(prey.Health < health);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void CamouflageFillsOnlyBetweenASurfaceAboveOrBelowAndOneAside()
        {
            // Not swimming, with rock only on its left, a camouflaged crab stays seen;
            // with rock below too, its meter fills.
            LivingEntity crab = Spawn(With(typeof(PirateCrab), typeof(Camouflage)), true, Middle + Vector3.right * 20);
            // One frame runs before the body is made kinematic, so the crab's spawn has settled.
            Engine.Step();
            // A kinematic body is not moved by physics, so the crab stays where the rock colliders
            // are placed relative to it.
            crab.rigidbody.isKinematic = true;
            // The rock uses layer 8, the same layer as the sand object in the actives test.
            GameObject rock = new GameObject("Rock") { layer = 8 };
            // A default one-unit box is centred 0.8 units to the crab's left, touching its side
            // only.
            rock.AddComponent<BoxCollider>().center = crab.Position - crab.transform.right * 0.8f;
            Engine.Run(30);
            // With a surface only at its side, the meter must stay at exactly zero.
            Assert.Equal(0f, crab.PassiveValue);
            // A second box on the same object is placed 0.8 units below the crab, so it now has a
            // surface below and one at its side.
            rock.AddComponent<BoxCollider>().center = crab.Position - crab.transform.up * 0.8f;
            Engine.Run(30);
            // After 30 frames with both surfaces, the meter must pass 0.3.
            Assert.True(crab.PassiveValue > 0.3f);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void MyActiveShowsTheIconAndKeyOfEachPlayedCreaturesActive()
        {
            // The HUD must follow the newest player, so a second player creature of another
            // species is spawned later.
            Spawn(Prefab(typeof(Fugu)), true);
            Engine.Step();
            // The icon texture is named after the active (Inflate for Fugu, InkB for CuttleFish
            // below).
            Assert.Equal("Inflate", MyActive.Instance.icon.Texture.name);
            // The hotkey label is the KeyCode name of the current Action2 binding, not a fixed
            // string.
            Assert.Equal(((KeyCode)Controls.Instance.Get(Controls.Setting.Action2)).ToString(), MyActive.Instance.HotKey.text);
            Spawn(Prefab(typeof(CuttleFish)), true);
            Engine.Step();
            Assert.Equal("InkB", MyActive.Instance.icon.Texture.name);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ActiveKeyInflatesTheFuguAndMyActiveShowsItsCooldown()
        {
            LivingEntity fugu = Spawn(Prefab(typeof(Fugu)), true);
            Engine.Run(2);
            float scale = fugu.Scale;

            // A three-frame tap of Action2 fires the active.
            Hold(Controls.Setting.Action2, 3);
            // The Fugu's meter fills and its scale doubles.
            Assert.Equal(1f, fugu.PassiveValue);
            Assert.Equal(2 * scale, fugu.Scale, 4);
            // The cooldown starts at 10 s. The range allows for the frames already run in the tap.
            Assert.InRange(fugu.ActiveCooldown, 9.9f, 10f);

            // A second later the bar has grown by a tenth of the ten seconds.
            Engine.Run(60);
            // After 60 more frames, about a second, roughly 9 s are left.
            Assert.InRange(fugu.ActiveCooldown, 8.9f, 9.1f);
            // The bar shows the elapsed share of the ten seconds. Example: 9 s left gives (10 − 9)
            // / 10 = 0.1 of the full width.
            Assert.Equal((10f - fugu.ActiveCooldown) / 10f * FullWidth<MyActive>(), MyActive.Instance.slided.dimensions.x, 3);
            Assert.Empty(Engine.Errors);
        }

        /// <summary>
        /// A null second argument tests the species' own active. The Shark rows add the named
        /// active to the prefab with With.
        /// </summary>
        [Theory]
        [InlineData(typeof(Megalograptus), null)]
        [InlineData(typeof(Turtle), null)]
        [InlineData(typeof(Trilobite), null)]
        [InlineData(typeof(CuttleFish), null)]
        [InlineData(typeof(Shark), typeof(CallOfBrotherhood))]
        [InlineData(typeof(Shark), typeof(VisionProjector))]
        public void EachActiveHasItsEffectAndItsCooldownOnTheKey(Type species, Type added)
        {
            // Sand where the creature starts, as the Cubiquity stand-in holds it (sand is material 0).
            GameObject sand = new GameObject("Sand") { layer = 8 };
            // The sand box is centred 2 units below Middle, under the creature, which is spawned
            // 1.3 units below Middle.
            sand.AddComponent<BoxCollider>().center = Middle + Vector3.down * 2f;
            MaterialSet sandy = new MaterialSet();
            sandy.weights[0] = 255;
            TerrainVolume volume = sand.AddComponent<TerrainVolume>();
            // This fills a 4 × 4 patch of voxels from −2 to 1 around Middle. The y index
            // truncates: −10 − 1.5 = −11.5 becomes −11.
            for (int x = -2; x < 2; x++)
                for (int z = -2; z < 2; z++)
                    volume.data.SetVoxel((int)Middle.x + x, (int)(Middle.y - 1.5f), (int)Middle.z + z, sandy);
            // TerrainUtilities is added after the volume holds its voxels.
            sand.AddComponent<TerrainUtilities>();
            // The callback gives a VisionProjector a child Projector named Radar as its
            // InvisibleRadarProjector. Other added actives need no setup.
            LivingEntity player = Spawn(added == null ? Prefab(species) : With(species, added, part =>
            {
                if (part is VisionProjector vision)
                    vision.InvisibleRadarProjector = Setup.Part<Projector>(vision, "Radar").gameObject;
            }), true, Middle + Vector3.down * 1.3f);
            // A group led by a trout, whose lead the gang call takes.
            LivingEntity mate = Spawn(Prefab(typeof(Trout)), false, Middle + Vector3.right * 5);
            // The trout is passed first, as the group's leader, so the gang call has a lead to
            // take.
            LivingEntityGroup.CreateGroup(mate, player);
            Engine.Run(2);

            Hold(Controls.Setting.Action2, 3);
            // Right after the tap, the cooldown must be within 0.1 s of the active's full
            // Cooldown.
            Assert.InRange(player.ActiveCooldown, player.Active.Cooldown - 0.1f, player.Active.Cooldown);
            // Each case checks the effect of one active type. An active matching none of the cases
            // passes on the cooldown check alone.
            switch (player.Active)
            {
                case Sting _:
                    Assert.Equal(1f, player.Animation["Sting"].weight);
                    break;
                case TurtleHide _:
                    Assert.True(((Turtle)player).isHidden);
                    break;
                case SandHide _:
                    Assert.True(player.Invisible);
                    break;
                case InkB _:
                    Assert.True(player.Invisible);
                    Assert.Contains(player.GetComponentsInChildren<ParticleSystem>(), p => p.name.StartsWith("Inkoust"));
                    break;
                case CallOfBrotherhood _:
                    // After the gang call the player leads the group permanently, and a notice
                    // confirms it.
                    Assert.Same(player, player.Group.Leader);
                    Assert.True(player.Group.PermanentLeader);
                    Assert.Equal("Gang: ON", NotifyDialogue.last.label.text);
                    break;
                case VisionProjector _:
                    // The vision active puts a projector directly under the player's own
                    // transform.
                    Assert.Contains(player.GetComponentsInChildren<Projector>(), p => p.transform.parent == player.transform);
                    break;
            }
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void UltimateShowsOnMyUltimateOfThePlayerAndSpawnsOnNpcs()
        {
            Texture2D icon = new Texture2D { name = "Flip" };
            // The callback gives the Flip ultimate a named texture, so the HUD icon can be matched
            // by reference.
            LivingEntity prefab = With(typeof(Shark), typeof(Flip), u => ((Ultimate)u).Icon = icon);

            // An NPC with an ultimate, spawned before any player exists.
            PlayerController.Instance = null;
            // The NPC is spawned while PlayerController.Instance is null. It must still get its
            // ultimate, and the HUD must follow only the later player.
            LivingEntity npc = Spawn(prefab, false, Middle + Vector3.right * 5);
            LivingEntity player = Spawn(prefab, true);
            Engine.Run(2);

            Assert.IsType<Flip>(npc.Ultimate);
            // The HUD icon is the player's ultimate icon, and its On indicator stays hidden.
            Assert.Same(icon, MyUltimate.Instance.icon.Texture);
            Assert.False(MyUltimate.Instance.On.activeSelf);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void PopCostsExperienceOrALevelAndWaitsForItsCooldown()
        {
            // The king pops on its own now and then, so the player's pop is tried on a shark.
            LivingEntity player = Spawn(With(typeof(Shark), typeof(Pop), p => ((Pop)p).PrefabToSpawn = Prefab(typeof(Trout))), true);
            Engine.Run(2);
            // Example: 0.03 experience covers two pops of 25/2000 = 0.0125 (0.0175 left, then
            // 0.005) but not a third.
            player.Experience = 0.03f;
            // The pop counts as ready once the cooldown is within 0.1 s of done.
            Func<bool> ready = () => player.ActiveCooldown <= 0.1f;

            // A follower joins the group it leads for 25/2000 experience; the 0.5 s cooldown holds the next.
            Hold(Controls.Setting.Action2, 3);
            // This tap comes during the 0.5 s cooldown, so the group stays at two and the
            // experience drops only once.
            Hold(Controls.Setting.Action2, 3);
            Assert.Equal(2, player.Group.LivingEntityes.Count);
            Assert.IsType<Trout>(player.Group.LivingEntityes.Single(l => l != player));
            Assert.Same(player, player.Group.Leader);
            // After one pop, 0.03 − 0.0125 = 0.0175 is left.
            Assert.Equal(0.03f - 25f / 2000, player.Experience, 5);
            Assert.True(Engine.RunUntil(ready, 60));
            Hold(Controls.Setting.Action2, 3);
            Assert.Equal(3, player.Group.LivingEntityes.Count);

            // Not enough experience at level 1: nothing spawns.
            Assert.True(Engine.RunUntil(ready, 60));
            // 0.005 experience is less than the 0.0125 cost, so the pop is refused with a notice.
            Hold(Controls.Setting.Action2, 3);
            Assert.Equal(3, player.Group.LivingEntityes.Count);
            Assert.Equal("You don't have enough experience.", NotifyDialogue.last.label.text);

            // At level 2 it costs the level.
            Assert.True(Engine.RunUntil(ready, 60));
            // At level 2 the pop drops the level to 1. Experience becomes the requirement of level
            // 1 minus the cost.
            player.Level = 2;
            Hold(Controls.Setting.Action2, 3);
            Assert.Equal(4, player.Group.LivingEntityes.Count);
            Assert.Equal(1, player.Level);
            Assert.Equal(player.GetRequiredExp() - 25f / 2000, player.Experience, 5);

            // An NPC king pops one of its crabs for nothing.
            LivingEntity king = Spawn(Prefab(typeof(EvilKingCrab)), false, Middle + Vector3.right * 20);
            Engine.Run(2);
            // The king may not be in a group yet, in which case it counts as one member.
            int members = king.Group == null ? 1 : king.Group.LivingEntityes.Count;
            // Activate is called directly, without a key or a cooldown check.
            king.Active.Activate(king);
            Assert.Equal(members + 1, king.Group.LivingEntityes.Count);
            Assert.IsType<EvilCrab>(king.Group.LivingEntityes.Last());
            // The king's experience is 0 after its pop.
            Assert.Equal(0f, king.Experience);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void SwordAndBodyDealDamageBySizeMeterAndMultiplierButNotToTheirKind()
        {
            // The prefab gets a trigger sphere one unit forward carrying SlashSword, and body
            // damage with a multiplier of 2.
            LivingEntity prefab = Engine.BuildAsset(() =>
            {
                LivingEntity entity = Maps.Creature(typeof(Swordfish)).GetComponent<LivingEntity>();
                SphereCollider sword = Setup.Part<SphereCollider>(entity, "Sword");
                sword.isTrigger = true;
                sword.transform.localPosition = Vector3.forward;
                sword.gameObject.AddComponent<SlashSword>().Main = entity;
                OnCollideDealDamage body = entity.gameObject.AddComponent<OnCollideDealDamage>();
                body.Main = entity;
                body.DamageMultiplier = 2f;
                return entity.gameObject;
            }).GetComponent<LivingEntity>();
            LivingEntity swordfish = Spawn(prefab, false);
            // The meter is set to 0.5, so the sword's expected factor is 5 × 0.5 = 2.5.
            swordfish.PassiveValue = 0.5f;
            // Kin sits 0.9 units to the left. The slashed trout is 1.1 units ahead, in the sword's
            // reach. The rammed trout is 0.6 units to the right, touching the body. Both trout are
            // at half scale.
            LivingEntity kin = Spawn(prefab, false, Middle - swordfish.transform.right * 0.9f);
            LivingEntity slashed = Spawn(Prefab(typeof(Trout)), false, Middle + swordfish.transform.forward * 1.1f, 0.5f);
            LivingEntity rammed = Spawn(Prefab(typeof(Trout)), false, Middle + swordfish.transform.right * 0.6f, 0.5f);
            Engine.Run(2);

            // The sword: 5 x the bite of its size x the meter; the body: the bite x its multiplier.
            Assert.Equal(slashed.MaxHealth - Damage(swordfish, 5 * 0.5f), slashed.Health, 5);
            // Contact with the body must take off Damage(swordfish, 2).
            Assert.Equal(rammed.MaxHealth - Damage(swordfish, 2f), rammed.Health, 5);
            // Another swordfish of the same prefab must stay at full health, and so must the
            // attacker.
            Assert.Equal(kin.MaxHealth, kin.Health);
            Assert.Equal(swordfish.MaxHealth, swordfish.Health);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void LifestealDrainsTheBittenPreyIntoExperienceAndChargesBySize()
        {
            // A long hold at 50 physics steps a second (ragdolls on), no NPCs, and on Hard the prey
            // heals only 10 s after the bite.
            float ragdolls = Graphics.Get(Graphics.Setting.RAGDOLLS);
            Graphics.Set(Graphics.Setting.RAGDOLLS, 1f);
            try
            {
                Gameplay.Instance.Difficulty = Gameplay.Difficult.Hard;
                // Removing the NpcGenerator stops NPCs spawning near the bite.
                Object.Destroy(Map.Instance.GetComponent<NpcGenerator>());
                LivingEntity shark = Spawn(With(typeof(Shark), typeof(Lifesteal)), true);
                // A 30 s BonusBiteHold keeps the bite latched for the whole wait below.
                shark.BonusBiteHold = 30f;
                LivingEntity prey = Prey(shark);
                Engine.Run(2);
                Hold(Controls.Setting.Action1, 30);
                Engine.Run(5);
                Assert.Same(prey, shark.BittenInto);

                // About once in a hundred steps (almost surely within 10 s) a five-hundredth of the
                // prey's size goes from its health to the shark's experience; the meter charges by
                // the prey's size in 30 s of steps.
                float experience = shark.Experience, health = prey.Health, meter = shark.PassiveValue;
                int steps = 0;
                // Fixed steps are counted only from this point, matching the meter baseline taken
                // just above.
                shark.OnFixedUpdate += f => steps++;
                // The test waits up to 1200 frames, 20 s at 60 frames a second, for the first
                // drain.
                Assert.True(Engine.RunUntil(() => shark.Experience > experience, 1200));
                // Example: a prey of scale 0.5 gives 0.5 / 500 = 0.001 experience, and the same
                // amount is taken from its health.
                Assert.Equal(prey.Scale / 500, shark.Experience - experience, 6);
                Assert.Equal(health - prey.Scale / 500, prey.Health, 6);
                // Example: 100 steps of 0.02 s make 2 s, and 2 / 30 × 0.5 ≈ 0.0333 of meter for a
                // prey of scale 0.5.
                Assert.Equal(steps * Time.fixedDeltaTime / 30 * prey.Scale, shark.PassiveValue - meter, 5);
                Assert.Empty(Engine.Errors);
            }
            finally
            {
                Graphics.Set(Graphics.Setting.RAGDOLLS, ragdolls);
            }
        }
    }
}
