using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Code;
using Assets.Code.GameLogic;
using Assets.Code.GameLogic.Maps;
using Assets.Code.GameLogic.Things;
using Assets.Code.GameLogic.Things.Babies;
using Assets.Code.GameLogic.Things.Crabs;
using Assets.Code.GameLogic.Things.Foods;
using Assets.Code.GameLogic.Things.Group;
using Assets.Code.GameLogic.Things.Insects;
using Assets.Code.GameLogic.Things.SpecialFishes;
using Assets.Code.GameLogic.Things.Water;
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.Maps;
using Assets.Code.Things;
using Assets.Code.Things.Foods;
using Assets.Code.Things.SpecialFishes;
using Example;
using Steamworks;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>The living world on a map of the example's set-up.</summary>
    public class WorldTests : World
    {
        public override void Dispose()
        {
            base.Dispose();
            SteamUserStats.ResetForTests();
        }

        /// <summary>The map scene in the given mode and difficulty with its generators off: the
        /// test places what it needs.</summary>
        private static Map Map(Gameplay.Mode mode = Gameplay.Mode.Deathmatch, Gameplay.Difficult difficulty = Gameplay.Difficult.Normal)
        {
            return Build(mode, difficulty, false, false);
        }

        /// <summary>The map scene with its generators at work; given species, only their spawns
        /// are kept and the food generator is off.</summary>
        private static Map LiveMap(Gameplay.Mode mode = Gameplay.Mode.Deathmatch, Gameplay.Difficult difficulty = Gameplay.Difficult.Normal, params LivingEntity[] species)
        {
            return Build(mode, difficulty, true, species.Length == 0, map =>
            {
                if (species.Length > 0)
                    map.NpcSpawns.RemoveAll(s => !species.Contains(s.fish));
            });
        }

        /// <summary>The map scene; edit changes it as its scene file would hold it (before any Awake).</summary>
        private static Map Build(Gameplay.Mode mode, Gameplay.Difficult difficulty, bool npcs, bool food, Action<Map> edit = null)
        {
            // The counts are static and a new start of the program has them at zero; an earlier
            // test's world may have left them off (a thing destroyed before its Start, a teardown
            // that threw).
            LivingEntity.FishAmountList.Clear();
            Bumph.Amount = Shrimp.Amount = Rum.amount = PirateCoin.amount = 0;
            Gameplay.Create();
            Gameplay.Instance.GameMode = mode;
            Gameplay.Instance.Difficulty = difficulty;
            Map map = null;
            Engine.Load(() =>
            {
                map = Maps.Map(mode == Gameplay.Mode.Halloween ? "Alpha map-halloween" : "Alpha map");
                edit?.Invoke(map);
                map.GetComponent<NpcGenerator>().enabled = npcs;
                map.GetComponent<FoodGenerator>().enabled = food;
            });
            Engine.Step();
            return map;
        }

        /// <summary>The species' prefab under NPCS.</summary>
        private static LivingEntity Prefab<T>() where T : LivingEntity
        {
            return Maps.Creatures.Single(c => c.GetType() == typeof(T));
        }

        private static T Spawn<T>(float x, float y, float z, float scale = 1f) where T : LivingEntity
        {
            return (T)NpcGenerator.SpawnFinal(Prefab<T>(), new Vector3(x, y, z), false, scale);
        }

        /// <summary>A food prefab of the type, as the example makes its things.</summary>
        private static T FoodPrefab<T>(Action<GameObject> extra = null) where T : Food
        {
            return Engine.BuildAsset(() =>
            {
                GameObject go = Maps.Thing(typeof(T), typeof(T).Name);
                extra?.Invoke(go);
                return go;
            }).GetComponent<T>();
        }

        private static T Place<T>(T prefab, Vector3 at) where T : Component
        {
            return Object.Instantiate(prefab.gameObject, at, Quaternion.identity).GetComponent<T>();
        }

        /// <summary>Hurt past its death: the body breaks up at the next physics step.</summary>
        private static void Kill(LivingEntity creature)
        {
            creature.TakeDamage(creature.MaxHealth * 2, creature, LivingEntity.DamageType.Normal);
            creature.TakeDamage(creature.MaxHealth * 2, creature, LivingEntity.DamageType.Normal);
        }

        /// <summary>A trigger box of the given size with the component, as a scene places it.</summary>
        private static T Zone<T>(Vector3 at, float size) where T : Component
        {
            BoxCollider box = new GameObject(typeof(T).Name).AddComponent<BoxCollider>();
            box.transform.position = at;
            box.isTrigger = true;
            box.size = Vector3.one * size;
            return box.gameObject.AddComponent<T>();
        }

        [Fact]
        public void MapNumbersItsThingsAndItsQuadTreeKnowsWhereTheyAre()
        {
            Map map = LiveMap();
            Engine.Run(150);

            // Every live thing holds its slot, the generators' creatures and food among them.
            Assert.Contains(map.ActiveThings, t => t is LivingEntity);
            Assert.Contains(map.ActiveThings, t => t is Bumph);
            foreach (ActiveThing thing in map.ActiveThings)
                Assert.Same(thing, map.Things[thing.ID]);
            Assert.Equal(map.ActiveThings.Count, map.ActiveThings.Select(t => t.ID).Distinct().Count());

            // One list of spawns per species.
            Assert.Equal(Maps.Creatures.Count, map.ActiveSpawns.Count);
            foreach (LivingEntity species in Maps.Creatures)
                Assert.Same(species, Assert.Single(map.ActiveSpawns[species]).fish);

            // The walls close the map's area on its four sides.
            Vector3 middle = new Vector3(Maps.Size / 2, -10f, Maps.Size / 2);
            foreach (Vector3 side in new[] { Vector3.left, Vector3.right, Vector3.back, Vector3.forward })
            {
                Assert.True(Physics.Raycast(middle, side, out RaycastHit hit, 500f, 1));
                Assert.Same(map.Root.gameObject, hit.collider.gameObject);
                Assert.Equal(Maps.Size / 2, Vector3.Distance(middle, hit.point), 3);
            }

            // Each thing sits in the branch under it and sees what is in it; a far corner sees none of it.
            LivingEntity creature = map.ActiveThings.OfType<LivingEntity>().First(l => l.Position.x < Maps.Size / 2 && l.Position.z < Maps.Size / 2);
            map.Root.ForceRefresh();
            foreach (ActiveThing thing in map.ActiveThings)
            {
                Assert.Same(map.Root.GetTreeFor(new Vector2(thing.transform.position.x, thing.transform.position.z)), thing.Branch);
                Assert.Contains(thing, thing.Branch.ObjectsVisible);
            }
            MapQuadTree farCorner = map.Root.GetTreeFor(new Vector2(Maps.Size - 1, Maps.Size - 1));
            Assert.DoesNotContain(creature, farCorner.ObjectsVisible);

            // Moved there, it is sorted into that corner at the next refresh.
            creature.transform.position = new Vector3(Maps.Size - 1, -10f, Maps.Size - 1);
            map.Root.ForceRefresh();
            Assert.Same(farCorner, creature.Branch);
            Assert.Contains(creature, farCorner.ObjectsVisible);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void FreedIdsAreReusedLowestFirstAndAFullMapTurnsThingsAway()
        {
            Map map = Map();
            Blue first = Spawn<Blue>(50, -10, 50), second = Spawn<Blue>(52, -10, 50), third = Spawn<Blue>(54, -10, 50);
            Assert.True(first.ID < second.ID && second.ID < third.ID);
            int firstId = first.ID, secondId = second.ID;

            second.Remove();
            first.Remove();
            Assert.Null(map.Things[firstId]);
            Assert.DoesNotContain(first, map.ActiveThings);
            Assert.Equal(firstId, Spawn<Blue>(56, -10, 50).ID);
            Assert.Equal(secondId, Spawn<Blue>(58, -10, 50).ID);

            // With every slot taken a new thing gets no ID and is destroyed.
            List<int> free = Enumerable.Range(0, map.Things.Length).Where(i => map.Things[i] == null).ToList();
            foreach (int i in free)
                map.Things[i] = map;
            Blue turnedAway = Spawn<Blue>(60, -10, 50);
            Assert.Equal(-1, turnedAway.ID);
            Assert.DoesNotContain(turnedAway, map.ActiveThings);
            foreach (int i in free)
                map.Things[i] = null;
            Engine.Step();
            Assert.True(turnedAway == null);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void SpawnsAreGroupedBySpeciesAndKeptForTheirGameModeOnly()
        {
            LivingEntity blue = Prefab<Blue>();
            NPCSpawn survival = null, deathmatch = null;
            Map map = Build(Gameplay.Mode.Survival, Gameplay.Difficult.Normal, false, false, scene =>
            {
                survival = Setup.Part<NPCSpawn>(scene, "[Survival] Blue Spawn");
                survival.fish = blue;
                survival.Mode = Gameplay.Mode.Survival;
                deathmatch = Setup.Part<NPCSpawn>(scene, "[Deathmatch] Blue Spawn");
                deathmatch.fish = blue;
                deathmatch.Mode = Gameplay.Mode.Deathmatch;
                scene.NpcSpawns.AddRange(new[] { survival, deathmatch, null });
            });

            // Spawns for every mode and for this one are kept, one list per species.
            List<NPCSpawn> spawns = map.ActiveSpawns[blue];
            Assert.Equal(2, spawns.Count);
            Assert.Equal(Gameplay.Mode.ALL, spawns[0].Mode);
            Assert.Same(survival, spawns[1]);
            Assert.DoesNotContain(map.ActiveSpawns.Values, list => list.Contains(deathmatch));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void OnAMapWithNoSpawnsTheNpcGeneratorDropsEverySpeciesAndTheFramesGoOn()
        {
            Map map = Build(Gameplay.Mode.Deathmatch, Gameplay.Difficult.Normal, true, false, scene => scene.NpcSpawns.Clear());
            // Run aside, so a generator that never yields fails the test instead of hanging it.
            Assert.True(System.Threading.Tasks.Task.Run(() => Engine.Run(300)).Wait(TimeSpan.FromSeconds(30)));
            Assert.Empty(map.GetComponent<NpcGenerator>().Fishes);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void FoodCoversTheFloorAndADeadBodyBreaksIntoMeat()
        {
            Map map = Map();
            map.GetComponent<FoodGenerator>().enabled = true;
            Engine.Run(60);

            // Bumph and shrimp are kept at two thirds of 30 and 10, put down on the floor.
            Assert.Equal(20, Bumph.Amount);
            Assert.Equal(7, Shrimp.Amount);
            foreach (Bumph bumph in Object.FindObjectsOfType<Bumph>())
            {
                Assert.Equal(-Maps.Depth + 0.5f + 1f / 7f, bumph.transform.position.y, 3);
                Assert.InRange(bumph.Scale, bumph.MinSize, bumph.MaxSize);
            }

            // A dead body breaks into meat worth at least its value, where it lay.
            Blue blue = Spawn<Blue>(100, -20, 100);
            Engine.Step();
            float value = blue.GetExpValue();
            Kill(blue);
            Assert.True(Engine.RunUntil(() => blue == null, 10));
            List<Meat> meat = Object.FindObjectsOfType<Meat>().Where(m => !(m is Shrimp)).ToList();
            Assert.NotEmpty(meat);
            Assert.True(meat.Sum(m => m.BonusValue) >= value);
            Assert.All(meat, m => Assert.True(Vector3.Distance(m.transform.position, new Vector3(100, -20, 100)) < 2f));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ABodysMeatFollowsItsValueAndItsHunterTakesAPiece()
        {
            Map();
            Blue blue = Spawn<Blue>(100, -20, 100);
            Pike pike = Spawn<Pike>(100, -20, 94, 2f);
            Engine.Step();
            pike.StartHunting(blue);

            // Worth Scale^2 x Scale x 10 x 1.25 on Normal: 12.5, taken in pieces of 1 from the
            // largest kind the rest is worth (over 8: Meat2, over 5: Meat3, else Meat4).
            Assert.Equal(12.5f, blue.GetExpValue(), 3);
            Kill(blue);
            Assert.True(Engine.RunUntil(() => blue == null, 10));
            var kinds = Object.FindObjectsOfType<Meat>().Where(m => !(m is Shrimp)).GroupBy(m => m.name).ToDictionary(g => g.Key, g => g.Count());
            Assert.Equal(new Dictionary<string, int> { { "Meat2(Clone)", 5 }, { "Meat3(Clone)", 3 }, { "Meat4(Clone)", 5 } }, kinds);
            Assert.IsAssignableFrom<Meat>(pike.TargetToEat);
            Assert.Equal(LivingEntity.State.Killing, pike.state);

            // On Halloween a body leaves nothing.
            Gameplay.Instance.GameMode = Gameplay.Mode.Halloween;
            Blue ghost = Spawn<Blue>(50, -20, 50);
            Engine.Step();
            Kill(ghost);
            Assert.True(Engine.RunUntil(() => ghost == null, 10));
            Assert.Equal(13, Object.FindObjectsOfType<Meat>().Count(m => !(m is Shrimp)));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ABodyBreaksOnceInAFrameOfSeveralPhysicsStepsIntoMeatOfATwentiethTheMass()
        {
            Map();
            // Three physics steps a frame, as a slow frame has.
            Time.fixedDeltaTime = 1f / 180;
            Blue blue = Spawn<Blue>(100, -20, 100);
            Engine.Step();
            Kill(blue);
            Assert.True(Engine.RunUntil(() => blue == null, 10));
            List<Meat> meat = Object.FindObjectsOfType<Meat>().Where(m => !(m is Shrimp)).ToList();
            Assert.Equal(13, meat.Count);

            // Food weighs its scale squared over 20.
            Engine.Step();
            Assert.All(meat, m => Assert.Equal(m.Scale * m.Scale / 20, m.rigidbody.mass, 5));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void DeadFoodSplitsIntoItsPiecesUnlessItIsSuckedInWhole()
        {
            Map();
            Food piece = Resources.Load<Food>("Food/Meat/Meat4");
            Bumph bumph = Place(Resources.Load<Bumph>("Food/Bumph"), new Vector3(50, -20, 50));
            Bumph whole = Place(Resources.Load<Bumph>("Food/Bumph"), new Vector3(60, -20, 50));
            bumph.SplitsInto = new List<Food> { piece, piece };
            whole.SplitsInto = new List<Food> { piece };
            whole.CanBeSuckedIn = true;
            Blue blue = Spawn<Blue>(50, -20, 48);
            blue.StartHunting(bumph);

            // Dead, at its next physics step.
            bumph.TakeDamage(10f, blue, LivingEntity.DamageType.Normal);
            whole.TakeDamage(10f, blue, LivingEntity.DamageType.Normal);
            Assert.True(Engine.RunUntil(() => bumph == null, 10));
            Assert.False(whole == null);
            Assert.Equal(1, Bumph.Amount);
            List<Meat> pieces = Object.FindObjectsOfType<Meat>().ToList();
            Assert.Equal(2, pieces.Count);
            Assert.All(pieces, p => Assert.True(Vector3.Distance(p.transform.position, new Vector3(50, -20, 50)) < 1f));
            Assert.Contains(blue.TargetToEat, pieces);
            Assert.True(whole.Dead);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void SpawnersGrowFoodInTheirPlace()
        {
            Map();
            PassiveSpawn passive = new GameObject("Light spawn").AddComponent<PassiveSpawn>();
            passive.transform.position = new Vector3(50, -20, 50);
            passive.ToSpawn = FoodPrefab<LightFood>();
            passive.Delay = 1f;
            passive.MaxCount = 2;
            passive.radius = 1f;
            SchoolEffect school = new GameObject("School").AddComponent<SchoolEffect>();
            school.transform.position = new Vector3(100, -20, 100);
            school.ToSpawn = FoodPrefab<Sardine>();
            school.Delay = 0.2f;
            school.MaxCount = 3;
            school.radius = 3f;
            GameObject tree = new GameObject("Fruit tree");
            tree.transform.position = new Vector3(150, -30, 150);
            tree.AddComponent<Rigidbody>().isKinematic = true;
            FruitSpawn fruits = tree.AddComponent<FruitSpawn>();
            fruits.PrefabFruit = FoodPrefab<Fruit>();
            // The tree's delay as a scene sets it.
            typeof(FruitSpawn).GetField("respawnDelay", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(fruits, 1f);

            // A passive spawn fills up to its count inside its cube, one each delay.
            Engine.Run(180);
            List<LightFood> light = Object.FindObjectsOfType<LightFood>().ToList();
            Assert.Equal(2, light.Count);
            Assert.All(light, f => Assert.True(Vector3.Distance(f.transform.position, passive.transform.position) <= Mathf.Sqrt(3f)));
            Engine.Run(120);
            Assert.Equal(2, Object.FindObjectsOfType<LightFood>().Length);

            // A school's sardines swim on along their heading; one that is hurt is left be.
            List<Sardine> sardines = Object.FindObjectsOfType<Sardine>().ToList();
            Assert.Equal(3, sardines.Count);
            Assert.All(sardines, f => Assert.True(f.rigidbody.velocity.magnitude > 0.1f));
            sardines[0].TakeDamage(0.01f, null, LivingEntity.DamageType.Normal);
            sardines[0].rigidbody.velocity = Vector3.zero;
            Engine.Run(30);
            Assert.Equal(Vector3.zero, sardines[0].rigidbody.velocity);

            // A fruit grows on the tree from its least size, 0.005 a physics step, up to its most;
            // torn off, the next one grows after the delay.
            Fruit fruit = Assert.Single(Object.FindObjectsOfType<Fruit>());
            Assert.Equal(tree.transform.position, fruit.transform.position);
            Assert.Same(fruit.rigidbody, tree.GetComponent<SpringJoint>().connectedBody);
            fruit.Scale = fruit.MinSize;
            Engine.Run(60);
            Assert.InRange(fruit.Scale - fruit.MinSize, 0.005f * (1f / Time.fixedDeltaTime - 1), 0.005f * (1f / Time.fixedDeltaTime + 1));
            fruit.Scale = fruit.MaxSize - 0.001f;
            Engine.Run(30);
            Assert.Equal(fruit.MaxSize + 0.004f, fruit.Scale, 3);
            tree.SendMessage("OnJointBreak", 2f);
            Engine.Run(50);
            Assert.Single(Object.FindObjectsOfType<Fruit>());
            Engine.Run(20);
            Assert.Equal(2, Object.FindObjectsOfType<Fruit>().Length);

            // A passive spawn's food that is gone frees its place: another grows after the delay.
            Object.Destroy(light[0].gameObject);
            Engine.Run(70);
            Assert.Equal(2, Object.FindObjectsOfType<LightFood>().Length);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void GrazersTakeFromPlanctonAndFloatersUntilTheyAreGone()
        {
            Map();
            Plancton plancton = Place(FoodPrefab<Plancton>(go =>
            {
                go.AddComponent<ParticleSystem>();
                go.GetComponent<SphereCollider>().isTrigger = true;
            }), new Vector3(50, -20, 50));
            PassiveFloater floater = Place(FoodPrefab<PassiveFloater>(go => Setup.Fill(go.GetComponent<PassiveFloater>())), new Vector3(100, -20, 100));
            Engine.Step();
            // A collider with no body (a rock) in it takes nothing.
            GameObject rock = new GameObject("Rock");
            rock.AddComponent<BoxCollider>().transform.position = plancton.transform.position;
            Engine.Step();
            Object.Destroy(rock);

            // Swimming through plancton takes some of it as experience.
            Blue grazer = Spawn<Blue>(50, -20, 50);
            Assert.True(Engine.RunUntil(() => plancton.Scale < 1f, 10));
            Assert.Equal((1f - plancton.Scale) / 3f, grazer.Experience, 3);

            // Each bite of a floater takes 0.3 of it; below 0.11 it is gone.
            Blue eater = Spawn<Blue>(100, -20, 99);
            Engine.Step();
            float size = floater.Scale;
            eater.AttepmtToEat(floater);
            Assert.Equal(size - 0.3f, floater.Scale, 3);
            Assert.True(eater.EatDelay > 0f);
            Assert.True(Engine.RunUntil(() => eater.EatDelay <= 0f, 60));
            floater.Scale = 0.3f;
            eater.AttepmtToEat(floater);
            Engine.Step();
            Assert.True(floater == null);
            Assert.True(eater.Experience > 0f);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void FoodMovesByItsKind()
        {
            Map();
            // The surface's height is known from the first physics step on.
            Assert.True(Engine.RunUntil(() => ActiveThing.WaterLevel == 0f, 5));
            Shrimp shrimp = Place(Resources.Load<Shrimp>("Food/Shrimp"), new Vector3(50, -Maps.Depth + 0.8f, 50));
            Insect insect = Place(FoodPrefab<Insect>(), new Vector3(100, 3, 100));
            Insect drowned = Place(FoodPrefab<Insect>(), new Vector3(150, -10, 150));
            Bone bone = Place(FoodPrefab<Bone>(), new Vector3(150, -10, 50));
            Engine.Run(120);

            // A shrimp goes its way (to its left), walking or swimming; an insect keeps about its
            // place over the water and is held still in it; a bone sinks.
            Assert.True(Vector3.Dot(shrimp.rigidbody.velocity, -shrimp.transform.right) > 0.1f);
            Assert.True(Vector3.Distance(insect.transform.position, insect.spawn) < 4f);
            Assert.True(insect.transform.position.y > -1f);
            Assert.True(Vector3.Distance(drowned.transform.position, drowned.spawn) < 0.1f);
            Assert.True(bone.rigidbody.velocity.y < -0.5f);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void GeneratorSpawnsEverySpeciesAtItsSpawnAndKeepsItsCount()
        {
            Map map = LiveMap();
            Func<LivingEntity, int> alive = c => Object.FindObjectsOfType<LivingEntity>().Count(l => l.name == c.name);
            Assert.True(Engine.RunUntil(() => Maps.Creatures.All(c => alive(c) > 0), 400));

            // Each species counted as it lives (its rarity of 1 gives one; a king's Pop adds
            // followers), one of them made at its spawn.
            foreach (LivingEntity species in Maps.Creatures)
            {
                List<LivingEntity> living = Object.FindObjectsOfType<LivingEntity>().Where(l => l.name == species.name).ToList();
                Assert.Equal(living.Count, LivingEntity.FishAmountList[species.name]);
                NPCSpawn spawn = map.ActiveSpawns[species][0];
                LivingEntity spawned = living.First(l => Vector3.Distance(l.Home, spawn.transform.position) <= spawn.range * 0.7f * 1.75f);
                Assert.Same(species.gameObject, spawned.Refe.Prefab);
            }

            // One that dies is made again at the next pass.
            Object.FindObjectsOfType<Blue>().Single(b => b.GetType() == typeof(Blue)).Remove();
            Engine.Step();
            Assert.Equal(0, LivingEntity.FishAmountList["Blue"]);
            Assert.True(Engine.RunUntil(() => LivingEntity.FishAmountList["Blue"] == 1, 200));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void CountsFollowRarityFishAmountAndDifficultyAndTheGeneratorKeepsToThem()
        {
            LivingEntity pike = Prefab<Pike>(), blue = Prefab<Blue>(), crab = Prefab<Crab>();
            try
            {
                blue.rarity = 3;
                Map map = LiveMap(Gameplay.Mode.Deathmatch, Gameplay.Difficult.Easy, blue);
                Assert.True(Engine.RunUntil(() => LivingEntity.FishAmountList.TryGetValue("Blue", out int n) && n == 3, 300));
                Engine.Run(100);
                Assert.Equal(3, Object.FindObjectsOfType<Blue>().Count(b => b.name == "Blue"));

                // rarity x the map's FishAmount, less for predators on Easy and more on Hard, less
                // for Blue on Hard; a rarity of 1 is always one.
                pike.rarity = crab.rarity = blue.rarity = 20;
                map.FishAmount = 0.5f;
                Assert.Equal(new[] { 7.5f, 10f, 10f }, new[] { pike, blue, crab }.Select(c => c.GetMaxCount()));
                Gameplay.Instance.Difficulty = Gameplay.Difficult.Hard;
                Assert.Equal(new[] { 11f, 7.5f, 10f }, new[] { pike, blue, crab }.Select(c => c.GetMaxCount()));
                pike.rarity = 1;
                Assert.Equal(1f, pike.GetMaxCount());
                Assert.Empty(Engine.Errors);
            }
            finally
            {
                pike.rarity = blue.rarity = crab.rarity = 1;
            }
        }

        [Fact]
        public void SurvivalSpawnsTheYoungOfEggAndLiveBirthSpeciesByTheAdultChance()
        {
            LivingEntity pike = Prefab<Pike>(), blue = Prefab<Blue>(), crab = Prefab<Crab>();
            GameConfig config = GameConfig.Instance;
            // The generator adds 1 to 4 levels to what it spawns: young of the placeholder's AdultLevel
            // 3 would mostly grow up at once.
            Baby babyPrefab = MaterialManager.Instance.BabyPrefab;
            try
            {
                babyPrefab.AdultLevel = 10;
                pike.SpawnType = LivingEntity.SurvivalSpawnType.LiveBirth;
                config.SurvivalDifficulty = -1f;
                LiveMap(Gameplay.Mode.Survival, Gameplay.Difficult.Normal, blue, pike, crab);
                Assert.True(Engine.RunUntil(() => new[] { "Blue", "Pike", "Crab" }.All(n => LivingEntity.FishAmountList.TryGetValue(n, out int c) && c == 1), 300));

                // An egg species' young waits in an egg tinted for it; a live-born one swims; the
                // young count for their species, and a species with neither comes grown.
                EggSphere egg = Assert.Single(Object.FindObjectsOfType<EggSphere>());
                Baby inEgg = Assert.IsAssignableFrom<Baby>(egg.ToHatch);
                Assert.Same(blue, inEgg.AdultFish);
                Assert.Equal(typeof(Blue), egg.ToHatchAdultType);
                Assert.False(inEgg.gameObject.activeSelf);
                Assert.Equal(0.2f, egg.HatchScale, 3);
                Assert.Same(egg.GetMaterial(blue), egg.GetComponent<Renderer>().sharedMaterial);
                Baby young = Assert.Single(Object.FindObjectsOfType<Baby>());
                Assert.Same(pike, young.AdultFish);
                Assert.InRange(young.Scale, 0.2f, 0.25f);
                Assert.Empty(Object.FindObjectsOfType<Pike>());
                Assert.Single(Object.FindObjectsOfType<Crab>(), c => c.GetType() == typeof(Crab));

                // With the adult chance at its full, the next Pike comes grown.
                config.SurvivalDifficulty = 1f;
                young.Remove();
                Assert.True(Engine.RunUntil(() => Object.FindObjectsOfType<Pike>().Length == 1, 200));
                Assert.Empty(Object.FindObjectsOfType<Baby>());
                Assert.Empty(Engine.Errors);
            }
            finally
            {
                pike.SpawnType = LivingEntity.SurvivalSpawnType.Egg;
                config.SurvivalDifficulty = 0f;
                babyPrefab.AdultLevel = 3;
            }
        }

        [Fact]
        public void EggHatchesIntoItsYoungWhichGrowsIntoItsSpecies()
        {
            LivingEntity blue = Prefab<Blue>();
            GameConfig config = GameConfig.Instance;
            try
            {
                config.SurvivalDifficulty = -1f;
                config.HatchDelay = 0.1f;
                LiveMap(Gameplay.Mode.Survival, Gameplay.Difficult.Normal, blue);
                Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<EggSphere>() != null, 200));
                EggSphere egg = Object.FindObjectOfType<EggSphere>();
                Baby young = (Baby)egg.ToHatch;

                // It grows to the young's size, waits HatchDelay x that size x 10 s, cracks in ten
                // ticks and lets the young out where it lies; the shell goes 5 s later.
                Assert.True(Engine.RunUntil(() => young.gameObject.activeSelf, 1200));
                Assert.True(egg.Scale > egg.HatchScale);
                Assert.Equal(egg.transform.position, young.transform.position);
                Assert.False(egg.GetComponent<Renderer>().enabled);
                Assert.True(egg.transform.GetChild(0).gameObject.activeSelf);
                Engine.Run(290);
                Assert.False(egg == null);
                Engine.Run(20);
                Assert.True(egg == null);

                // At its AdultLevel it turns into a grown Blue of its size, where it swims.
                Vector3 where = young.transform.position;
                young.Experience += 1000f;
                Engine.Step();
                Assert.True(young == null);
                Blue grown = Object.FindObjectsOfType<Blue>().Single(b => b.name == "Blue");
                Assert.True(Vector3.Distance(where, grown.transform.position) < 0.5f);
                Assert.True(grown.Scale > egg.HatchScale);
                Assert.Empty(Engine.Errors);
            }
            finally
            {
                config.SurvivalDifficulty = 0f;
                config.HatchDelay = 15f;
            }
        }

        [Fact]
        public void PredatorHuntsAndEatsASmallerFishThatFleesIt()
        {
            Map();
            Pike pike = Spawn<Pike>(100, -20, 100, 2f);
            Blue blue = Spawn<Blue>(100, -20, 102, 0.3f);

            // Once they see each other the pike hunts the blue and the blue flees the pike.
            Assert.True(Engine.RunUntil(() => pike.state == LivingEntity.State.Killing && pike.TargetToEat == blue, 120));
            Assert.True(Engine.RunUntil(() => blue.state == LivingEntity.State.Escaping && blue.TargetToEscape == pike, 30));

            // Under a quarter of its size, the blue is swallowed whole.
            Assert.True(Engine.RunUntil(() => blue == null, 600));
            Assert.True(pike.Experience > 0f);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ACrabSetOnTheFloorStaysOnItAndEatsTheBumphBeforeIt()
        {
            Map();
            // The floor's top; the crab's body and a small bumph rest on it, the bumph ahead.
            float floor = -Maps.Depth + 0.5f;
            RedCrab crab = Spawn<RedCrab>(100, floor + 0.25f, 100);
            Bumph bumph = Place(Resources.Load<Bumph>("Food/Bumph"), new Vector3(100, floor + 0.1f, 101.5f));
            bumph.Scale = 0.2f;
            Engine.Step();
            crab.StartHunting(bumph);

            // It walks the floor, never sinking under it, to the bumph and swallows it.
            Func<bool> onFloor = () => crab.Position.y > floor;
            Assert.True(Engine.RunUntil(() => !onFloor() || bumph == null, 300));
            Assert.True(onFloor());
            Assert.True(crab.Experience > 0f);
            Assert.False(Engine.RunUntil(() => !onFloor(), 300));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void SeekersTakeTheFoodTheyMayEatAndFleeFromWhatMayEatThem()
        {
            Map();
            Blue blue = Spawn<Blue>(50, -20, 50, 0.5f);
            Meat plated = Place(Resources.Load<Meat>("Food/Meat/Meat4"), new Vector3(52, -20, 50));
            plated.Skin = ActiveThing.SkinType.Plate;

            // Idle turns to seeking food; a plated food is not for a mouth of teeth.
            Assert.True(Engine.RunUntil(() => blue.state == LivingEntity.State.SeekingFood, 120));
            Engine.Run(30);
            Assert.Equal(LivingEntity.State.SeekingFood, blue.state);

            // A soft piece in view, worth at least its size, is hunted.
            Meat soft = Place(Resources.Load<Meat>("Food/Meat/Meat4"), new Vector3(50, -20, 52));
            Assert.True(Engine.RunUntil(() => blue.state == LivingEntity.State.Killing, 60));
            Assert.Same(soft, blue.TargetToEat);

            // A bigger hunter in view scares it off, until it is out of its GroupRange.
            Shark shark = Spawn<Shark>(50, -20, 46, 1.5f);
            Assert.True(Engine.RunUntil(() => blue.state == LivingEntity.State.Escaping, 60));
            Assert.Same(shark, blue.TargetToEscape);
            shark.transform.position = new Vector3(150, -20, 150);
            Assert.True(Engine.RunUntil(() => blue.state != LivingEntity.State.Escaping, 60));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void InSurvivalHungerDecidesWhatIsSought()
        {
            Map(Gameplay.Mode.Survival);
            Blue blue = Spawn<Blue>(50, -20, 50, 0.5f);
            Meat meat = Place(Resources.Load<Meat>("Food/Meat/Meat4"), new Vector3(52, -20, 50));
            Engine.Step();

            // Fed, it idles; hungry, it seeks food, but half fed takes only its preferred food.
            blue.Stomach = 0.9f;
            Engine.Run(60);
            Assert.Equal(LivingEntity.State.Idle, blue.state);
            blue.Stomach = 0.5f;
            Assert.True(Engine.RunUntil(() => blue.state == LivingEntity.State.SeekingFood, 30));
            Engine.Run(30);
            Assert.Equal(LivingEntity.State.SeekingFood, blue.state);
            blue.PreferedFood = Resources.Load<Meat>("Food/Meat/Meat2");
            Assert.True(Engine.RunUntil(() => blue.state == LivingEntity.State.Killing, 30));
            Assert.Same(meat, blue.TargetToEat);

            // Starving, it takes any food.
            Blue starving = Spawn<Blue>(52, -20, 52, 0.5f);
            Engine.Step();
            starving.Stomach = 0.2f;
            Assert.True(Engine.RunUntil(() => starving.state == LivingEntity.State.Killing, 60));
            Assert.Same(meat, starving.TargetToEat);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void SameSpeciesMeetingSchoolUnderTheLargestAndKeepTogether()
        {
            Map();
            Blue small = Spawn<Blue>(50, -20, 50, 0.5f), large = Spawn<Blue>(52, -20, 50, 1f), late = Spawn<Blue>(100, -20, 100, 0.7f);
            Trout trout = Spawn<Trout>(51, -20, 52);
            foreach (Fish fish in new Fish[] { small, large, late, trout })
                fish.MakeGroups = true;

            Assert.True(Engine.RunUntil(() => small.Group != null, 60));
            Assert.Same(small.Group, large.Group);
            Assert.Same(large, small.Group.Leader);
            Assert.Equal(2 * small.Group.DensityIntensity, small.Group.Density, 3);
            Assert.Null(trout.Group);

            // One more joins; the school's centre and heading lean to the leader.
            late.transform.position = new Vector3(51, -20, 49);
            Assert.True(Engine.RunUntil(() => late.Group == small.Group, 60));
            Assert.Equal(3, small.Group.LivingEntityes.Count);
            Engine.Run(3);
            Vector3 mean = (small.Position + large.Position + late.Position) / 3;
            Assert.True(Vector3.Distance((mean + large.Position) / 2, small.Group.Center) < 0.2f);

            // Members that die leave it; one left alone is no school.
            LivingEntityGroup school = small.Group;
            late.TakeDamage(late.MaxHealth * 2, late, LivingEntity.DamageType.Normal);
            Assert.True(Engine.RunUntil(() => school.LivingEntityes.Count == 2, 30));
            Assert.True(late.Group == null);
            small.TakeDamage(small.MaxHealth * 2, small, LivingEntity.DamageType.Normal);
            Assert.True(Engine.RunUntil(() => school == null, 30));
            Assert.True(large.Group == null);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void AMergedSchoolTakesEveryMemberOfTheOther()
        {
            Map();
            Blue a = Spawn<Blue>(50, -20, 50), b = Spawn<Blue>(51, -20, 50);
            Blue c = Spawn<Blue>(50, -20, 52), d = Spawn<Blue>(51, -20, 52), e = Spawn<Blue>(52, -20, 52);
            Engine.Step();
            LivingEntityGroup.CreateGroup(a, b);
            LivingEntityGroup.CreateGroup(c, d);
            LivingEntityGroup other = c.Group;
            other.AddLivingEntity(e);
            LivingEntityGroup.MergeGroups(a.Group, other);
            Assert.Equal(5, a.Group.LivingEntityes.Count);
            Assert.All(new[] { c, d, e }, member => Assert.Same(a.Group, member.Group));
            Engine.Step();
            Assert.True(other == null);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void InSurvivalASchoolRegroupsAndANestingCreatureMakesANestItsHome()
        {
            Map(Gameplay.Mode.Survival);
            Blue a = Spawn<Blue>(50, -20, 50), b = Spawn<Blue>(51, -20, 50);
            a.MakeGroups = b.MakeGroups = true;
            Engine.Step();
            a.Stomach = b.Stomach = 1f;
            Assert.True(Engine.RunUntil(() => a.Group != null, 60));

            // Fed and idle, a schooling fish groups: it swims back while far from the centre.
            b.transform.position = new Vector3(60, -20, 50);
            Assert.True(Engine.RunUntil(() => b.state == LivingEntity.State.Grouping && b.IsSwimming, 60));

            // A nesting creature with no nest looks for one and takes one it sees as its home.
            Nest nest = Place(Engine.BuildAsset(() => Maps.Thing(typeof(Nest), "Nest")).GetComponent<Nest>(), new Vector3(100, -35, 100));
            Pike pike = Spawn<Pike>(100, -30, 100);
            pike.FindNests = true;
            Engine.Step();
            pike.Stomach = 1f;
            pike.state = LivingEntity.State.Nesting;
            Assert.True(Engine.RunUntil(() => pike.Nest != null, 120));
            Assert.Same(nest, pike.Nest);
            Assert.Equal(nest.transform.position, pike.Home);
            Assert.Contains(pike, nest.Owners);
            Assert.Contains(nest, Nest.TotalNests);

            // Its owners gone, the nest is anyone's again.
            nest.OwnerType = typeof(Pike);
            Assert.Contains(nest, Nest.AllNests[typeof(Pike)]);
            pike.Remove();
            Engine.Step();
            Assert.Empty(nest.Owners);
            Assert.Null(nest.OwnerType);
            Assert.DoesNotContain(nest, Nest.AllNests[typeof(Pike)]);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void MatesThatTouchCarryEggs()
        {
            Map();
            Blue a = Spawn<Blue>(50, -20, 50), b = Spawn<Blue>(50.3f, -20, 50);
            Engine.Step();

            // Courted (as a player holds the mating key), the other mates back.
            Assert.True(Engine.RunUntil(() =>
            {
                a.state = LivingEntity.State.Mating;
                a._currentMate = b;
                return b.state == LivingEntity.State.Mating && b._currentMate == a;
            }, 300));

            // Held still together, both gain eggs as they touch, up to their most, and then rest.
            foreach (Blue mate in new[] { a, b })
            {
                mate.Stun(10f);
                mate.rigidbody.velocity = Vector3.zero;
                mate.state = LivingEntity.State.Mating;
            }
            a._currentMate = b;
            b._currentMate = a;
            b.transform.position = a.transform.position + Vector3.right * 0.3f;
            Assert.True(Engine.RunUntil(() => a.EggsInside == a.MaxEggs, 300));
            Assert.Equal(7, a.MaxEggs);
            Assert.Equal(a.EggsInside, b.EggsInside);
            Assert.Equal(10f, Mathf.Max(a.MateCoolDown, b.MateCoolDown));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void EverySpeciesLivesOnTheMapByItsOwnCode()
        {
            Map();
            // One of each, apart from the others; each runs its own code from its first state on.
            List<LivingEntity> all = Maps.Creatures.Select((c, i) => NpcGenerator.SpawnFinal(c, new Vector3(10 + i % 9 * 20, -20, 10 + i / 9 * 20), false, 1f)).ToList();
            Engine.Run(120);
            Assert.All(all, c => Assert.False(c == null));
            Assert.All(all, c => Assert.NotEqual(LivingEntity.State.Escaping, c.state));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void WalkersHeldOnAShoreKeepTheirHeadingOnTheSlopeAndABibosTailSpinsSteadily()
        {
            Map();
            // A shore: a round hill (layer 8) whose top stands 2 above the water.
            SphereCollider hill = new GameObject("Hill").AddComponent<SphereCollider>();
            hill.gameObject.layer = 8;
            hill.radius = 30f;
            hill.transform.position = new Vector3(100, -28, 100);
            Vector3 normal = new Vector3(6, Mathf.Sqrt(900 - 36), 0) / 30f;
            Transform water = Object.FindObjectOfType<WaterLevel>().transform;
            Meat held = Place(Resources.Load<Meat>("Food/Meat/Meat1"), new Vector3(20, -20, 20));
            LivingEntity[] walkers =
            {
                Prefab<Penguin>(), Prefab<Seal>(), Prefab<SeaTurtle>(),
                Engine.BuildAsset(() => Maps.Creature(typeof(BabyPenguin))).GetComponent<LivingEntity>(),
                Engine.BuildAsset(() =>
                {
                    GameObject young = Maps.Creature(typeof(BabySeaTurtle));
                    young.GetComponent<BabySeaTurtle>().Adult = (SeaTurtle)Prefab<SeaTurtle>();
                    return young;
                }).GetComponent<LivingEntity>(),
            };
            foreach (LivingEntity prefab in walkers)
            {
                // On the slope 6 from the top, facing +x and holding a bite, as the water rises
                // over it: it stood last step, so its torque step tilts its aim onto the slope.
                water.position = Vector3.zero;
                LivingEntity walker = NpcGenerator.SpawnFinal(prefab, new Vector3(106, 1.7f, 100), false, 1f);
                // Steered by its player; on land its body is a capsule lying along it, as thick as
                // its body, which it halves.
                walker.IsContolledExternaly = true;
                CapsuleCollider body = walker.gameObject.AddComponent<CapsuleCollider>();
                body.direction = 2;
                body.radius = 0.25f;
                Engine.Run(3);
                walker.Bitten.Add(held);
                walker.TargetRotation = Quaternion.Euler(0, 90, 0);
                water.position = Vector3.up * 5;
                Assert.True(Engine.RunUntil(() => !walker.IsAboveWaterLevel, 5), prefab.name);
                Assert.True(Vector3.Angle(walker.TargetRotation * Vector3.up, normal) < 3f, prefab.name);
                Assert.True(Vector3.Angle(Vector3.ProjectOnPlane(walker.TargetRotation * Vector3.forward, Vector3.up), Vector3.right) < 10f, prefab.name);
                Object.Destroy(walker.gameObject);
                Engine.Step();
            }

            // The robot's tail turns 180 degrees a second times its speed (1, 6 or 11), frame on frame.
            Transform tail = Spawn<Bibos>(50, -20, 50).GetComponentInChildren<BibosRobotTail>().transform;
            for (int i = 0; i < 30; i++)
            {
                Quaternion before = tail.localRotation;
                Engine.Step();
                Assert.InRange(Quaternion.Angle(before, tail.localRotation), 2.9f, 33.1f);
            }
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void AirBreathersSurfaceToBreatheAKingCrabsScepterPassesToTheGreenKingAndZombiesDoNoHarm()
        {
            SteamUserStats.ResetForTests();
            Map map = Map();

            // Under water an air breather's oxygen runs out by a hundredth a second; low on it a
            // beluga heads up, and at the surface one breath fills it.
            Beluga beluga = Spawn<Beluga>(50, -20, 50);
            Engine.Run(60);
            Assert.InRange(beluga.breathing.Oxygen, 0.985f, 0.995f);
            beluga.breathing.Oxygen = 0.2f;
            Assert.True(Engine.RunUntil(() => Vector3.Angle(beluga.TargetRotation * Vector3.forward, Vector3.up) < 45f, 300));
            beluga.transform.position = new Vector3(50, 5, 50);
            Assert.True(Engine.RunUntil(() => beluga.breathing.Oxygen > 0.99f, 40));

            // The evil king drops its scepter when it dies; struck by the green king, it is his.
            EvilKingCrab evil = Spawn<EvilKingCrab>(100, -20, 100);
            GreenKingCrab green = Spawn<GreenKingCrab>(100, -20, 103);
            Engine.Step();
            KingScepter scepter = evil.scepter;
            Kill(evil);
            Engine.Run(3);
            Assert.True(scepter.enabled && scepter.GetComponent<Collider>().enabled);
            Assert.False(scepter.GetComponent<Rigidbody>().isKinematic);
            Assert.Same(map.Root.transform, scepter.transform.parent);
            scepter.TakeDamage(1f, green, LivingEntity.DamageType.Normal);
            Engine.Run(3);
            Assert.Same(green.leftArm, scepter.transform.parent);
            Assert.True(SteamStatsAndAchievements.IsAchieved(SteamStatsAndAchievements.Achievement.ACH_CONQUEROR_CRAB2));

            // A zombie's bites do no harm.
            Zombie zombie = Spawn<Zombie>(150, -20, 150);
            Blue bitten = Spawn<Blue>(150, -20, 151);
            Engine.Step();
            float health = bitten.Health;
            zombie.DealDamage(bitten, 10f, LivingEntity.DamageType.Normal);
            Assert.Equal(health, bitten.Health);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ACrabsReachKeepsAThingWhileAnyPartIsInAndASeaScorpionClosesItsMouthAfterABite()
        {
            Map();
            // A thing with a second collider ahead of it stays in reach while that part is in.
            RedCrab crab = Spawn<RedCrab>(100, -20, 100);
            CrabDamager reach = Zone<CrabDamager>(new Vector3(50, -20, 50), 4f);
            reach.c = crab;
            Blue blue = Spawn<Blue>(50, -20, 50);
            Setup.Part<SphereCollider>(blue, "Fin").transform.localPosition = Vector3.right * 1.5f;
            Assert.True(Engine.RunUntil(() => reach.thingsIn.Contains(blue), 5));
            blue.transform.position = new Vector3(47, -20, 50);
            Engine.Run(3);
            Assert.Contains(blue, reach.thingsIn);
            blue.transform.position = new Vector3(44, -20, 50);
            Engine.Run(3);
            Assert.DoesNotContain(blue, reach.thingsIn);

            // Its bite over, a sea scorpion's mouth closes.
            Megalograptus scorpion = Spawn<Megalograptus>(InGameCamera.Instance.transform.position.x, -20, InGameCamera.Instance.transform.position.z);
            Assert.True(Engine.RunUntil(() => scorpion.MediumDetail, 120));
            scorpion.Cast(scorpion.DamageAction, true);
            Engine.Step();
            Assert.Equal(1f, scorpion.Animation["OpenMouth"].weight);
            scorpion.Cast(scorpion.DamageAction, false);
            Assert.True(Engine.RunUntil(() => !scorpion.Action.gameObject.activeSelf, 120));
            Engine.Step();
            Assert.Equal(0f, scorpion.Animation["OpenMouth"].weight);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void APirateCrabStrewsRumAndCoinsThatAChestKeepsAndItsDeathClears()
        {
            Map();
            PirateCrab pirate = Spawn<PirateCrab>(100, -20, 100);

            // While it lives the floor holds 150 bottles of rum and 50 coins, one of each a step.
            Assert.True(Engine.RunUntil(() => Rum.amount == 150, 600));
            Assert.Equal(50, PirateCoin.amount);
            Engine.Run(30);
            Assert.Equal(150, Object.FindObjectsOfType<Rum>().Length);
            Assert.All(Object.FindObjectsOfType<Rum>(), r => Assert.Equal(-Maps.Depth + 0.5f + 1f / 7f, r.transform.position.y, 3));

            // A coin dropped into a chest is kept there, counted once.
            PirateChest chest = Zone<PirateChest>(new Vector3(50, -30, 50), 4f);
            PirateCoin kept = Place(pirate.coinPrefab, chest.transform.position);
            Assert.True(Engine.RunUntil(() => !kept.enabled, 10));

            // Its death clears the rum and the coins still about.
            Kill(pirate);
            Engine.Run(6);
            Assert.Empty(Object.FindObjectsOfType<Rum>());
            Assert.Same(kept, Assert.Single(Object.FindObjectsOfType<PirateCoin>()));
            // None of the destroyed bottles is still held by the clearing call.
            Assert.Null(Rum.DestroyAllRum);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TheSurfaceKillzonesAndFlowsActOnWhatEntersThem()
        {
            Map map = Map();
            Assert.True(Engine.RunUntil(() => ActiveThing.WaterLevel == 0f, 5));

            // Out of the water a creature is pulled back in; it splashes where it crosses, and a
            // downfall trail follows it under.
            Blue diver = Spawn<Blue>(50, 3, 50);
            bool entered = false;
            diver.OnEnterWater += () => entered = true;
            Assert.True(Engine.RunUntil(() => diver.IsAboveWaterLevel, 10));
            Assert.True(Engine.RunUntil(() => entered, 120));
            Assert.False(diver.IsAboveWaterLevel);
            GameObject splash = GameObject.Find("SplashEffect10(Clone)");
            Assert.Equal(0.1f, splash.transform.position.y, 3);
            Assert.True(Vector3.Distance(new Vector3(50, 0.1f, 50), splash.transform.position) < 0.5f);
            Assert.Equal(diver.transform, GameObject.Find("Downfall(Clone)").transform.parent);

            // A killzone kills what enters and takes it away 5 s later; one with a Teleport moves
            // it there and, 10 s later, into the quad tree's branch there.
            Zone<Killzone>(new Vector3(100, -20, 100), 4f);
            Killzone gate = Zone<Killzone>(new Vector3(150, -20, 150), 4f);
            gate.Teleport = new GameObject("Exit").transform;
            gate.Teleport.position = new Vector3(20, -20, 20);
            Blue victim = Spawn<Blue>(100, -20, 100), traveller = Spawn<Blue>(150, -20, 150);
            Assert.True(Engine.RunUntil(() => victim.Dead, 10));
            Assert.True(Vector3.Distance(new Vector3(20, -20, 20), traveller.transform.position) < 0.1f);
            Assert.Null(traveller.transform.parent);
            Engine.Run(280);
            Assert.False(victim == null);
            Assert.True(Engine.RunUntil(() => victim == null, 40));
            Transform branch = map.Root.GetTreeFor(new Vector2(20, 20)).transform;
            Engine.Run(250);
            Assert.Null(traveller.transform.parent);
            Assert.True(Engine.RunUntil(() => traveller.transform.parent == branch, 60));

            // A flow pushes what is in it along its heading.
            Flow flow = Zone<Flow>(new Vector3(50, -20, 150), 6f);
            flow.transform.rotation = Quaternion.LookRotation(Vector3.right);
            flow.Power = 10f;
            LightFood drifting = Place(FoodPrefab<LightFood>(), new Vector3(50, -20, 150));
            Engine.Run(60);
            Vector3 velocity = drifting.rigidbody.velocity;
            Assert.True(velocity.x > 0.05f);
            Assert.Equal(0f, velocity.y, 3);
            Assert.Equal(0f, velocity.z, 3);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void SeasonalThingsGiftsDecorationsAndHalloweenEyes()
        {
            SteamUserStats.ResetForTests();
            Map(Gameplay.Mode.Halloween);
            LivingEntity player = Spawn<Zombie>(60, -20, 60);
            player.gameObject.AddComponent<PlayerController>();

            // A gift the player touches opens and gives its achievement 3 s later, once.
            Animation box = new GameObject("Gift box").AddComponent<Animation>();
            box.transform.position = new Vector3(60, -20, 61);
            box.clip = new AnimationClip { name = "Open" };
            ChristmasGift gift = Setup.Part<SphereCollider>(box, "Gift").gameObject.AddComponent<ChristmasGift>();
            gift.Achievement = SteamStatsAndAchievements.Achievement.ACH_XMAS_BIBOS_ROBOT;
            Assert.True(Engine.RunUntil(() => !gift.enabled, 10));
            Assert.True(box.IsPlaying("Open"));
            Engine.Run(170);
            Assert.False(SteamStatsAndAchievements.IsAchieved(gift.Achievement));
            Assert.True(Engine.RunUntil(() => SteamStatsAndAchievements.IsAchieved(gift.Achievement), 20));

            // A decoration held down sinks.
            Rigidbody ball = Engine.BuildAsset(() => Maps.Thing(typeof(ChristmasDecoration), "Ball")).GetComponent<Rigidbody>();
            ball = Place(ball, new Vector3(100, -20, 100));
            ball.gameObject.AddComponent<ChristmasDecorationPosition>();
            Engine.Run(30);
            Assert.True(ball.velocity.y < 0f);

            // On Halloween a creature hunting the player glares red, and looks a zombie again when
            // it lets the player go.
            Pike pike = Spawn<Pike>(60, -20, 57);
            Engine.Step();
            pike.TakeDamage(0.001f, player, LivingEntity.DamageType.Normal);
            Assert.Same(player, pike.TargetToEat);
            Assert.NotEmpty(pike.GetEyes);
            Assert.True(Engine.RunUntil(() => pike.GetEyes.All(e => e.DefaultMaterial == MaterialManager.Instance.ZombieEyeMaterialRed), 10));
            player.transform.position = new Vector3(150, -20, 150);
            Assert.True(Engine.RunUntil(() => pike.state == LivingEntity.State.Idle, 30));
            Engine.Run(6);
            Assert.All(pike.GetEyes, e => Assert.Same(MaterialManager.Instance.ZombieEyeMaterial, e.DefaultMaterial));
            Assert.Empty(Engine.Errors);
        }
    }
}
