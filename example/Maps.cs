using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Code;
using Assets.Code.GameLogic;
using Assets.Code.GameLogic.Audio;
using Assets.Code.GameLogic.Maps;
using Assets.Code.GameLogic.Things.Abilities;
using Assets.Code.GameLogic.Things.Abilities.Extensions.Actives;
using Assets.Code.GameLogic.Things.Abilities.Extensions.Passives;
using Assets.Code.GameLogic.Things.Actions;
using Assets.Code.GameLogic.Things;
using Assets.Code.GameLogic.Things.Crabs;
using Assets.Code.GameLogic.Things.Extensions;
using Assets.Code.GameLogic.Things.Foods;
using Assets.Code.GameLogic.Things.Referencing;
using Assets.Code.GameLogic.Things.SpecialFishes;
using Assets.Code.GameLogic.Things.Water;
using Assets.Code.Maps;
using Assets.Code.Shaders;
using Assets.Code.Things;
using Assets.Code.Things.Extensions;
using Assets.Code.Things.Foods;
using Assets.Game.Code.Entities.Display;
using Edelweiss.DecalSystem;
using NeoFurUnityPlugin;
using PlayWay.Water;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;
using Object = UnityEngine.Object;

namespace Example
{
    /// <summary>The map scenes and the prefabs of the world: creatures, foods, actions.</summary>
    public static class Maps
    {
        /// <summary>The map scenes the scripts load; each also as its "-halloween" variant.</summary>
        public static readonly string[] Names = { "Alpha map", "Beta map", "Great map", "River map" };

        /// <summary>The map's area runs from the origin to (Size, Size) in x and z; the water
        /// surface is at 0, the floor at -Depth.</summary>
        public const float Size = 200f, Depth = 40f;

        /// <summary>The effects the scripts spawn through GFX.</summary>
        private static readonly string[] Effects = { "Inkoust", "Sand", "BreathEffect0", "BreathEffect1", "SplashEffect10", "Downfall", "BloodOP", "BloodOP2" };

        /// <summary>
        /// The sounds the scripts play by name or load (Audiomanager loads every clip under Audio;
        /// a one-shot needs its clip's length).
        /// </summary>
        private static readonly string[] Sounds =
        {
            "Swim", "CrabWalk", "BabyHelp0", "Breaking_Meat", "BumphBreak", "Click_Play", "Dead", "HitEmpty", "Hit_The_Ground",
            "Over_Surface", "SelectFish", "Under_Surface", "Water_In", "Water_Out", "eat0", "eat1", "eat2", "BabyEat0", "BabyEat1",
            "BabyCry0", "BabyCry1", "BabyCry2", "Hit_1", "Hit_2", "Hit_3", "Hit_4", "Eat_Soft", "Eat_Crisp", "Eat_VeryCrisp",
            "EnterWaterDOWN", "EnterWaterUP", "ExitWaterDOWN", "ExitWaterUP"
        };

        /// <summary>The creature prefabs under NPCS, one per species.</summary>
        public static readonly List<LivingEntity> Creatures = new List<LivingEntity>();

        public static void Register()
        {
            foreach (Type type in Concrete(typeof(ThingAction)))
                Setup.Prefab("ThingActions/" + type.Name, () => Action(type));
            foreach (string level in new[] { "Meat1", "Meat2", "Meat3", "Meat4", "BigMeat" })
                Setup.Prefab("Food/Meat/" + level, () => Thing(typeof(Meat), level));
            Setup.Prefab("Food/Bumph", () => Thing(typeof(Bumph), "Bumph"));
            Setup.Prefab("Food/Shrimp", () => Thing(typeof(Shrimp), "Shrimp"));
            foreach (string name in Effects)
                Setup.Prefab("Effects/" + name, () => new GameObject(name).AddComponent<ParticleSystem>().gameObject);
            foreach (string name in Sounds)
                Resources.Register("Audio/" + name, new AudioClip { name = name, length = 1f });
            Setup.Prefab("RandomPrefabs/Blue Bubble Burst", () => Setup.Fill(new GameObject("Blue Bubble Burst").AddComponent<SprintBoostRenderer>(), "Renderer").gameObject);
            Resources.Register("Materials/Locked", Material("Locked"));
            Resources.Register(typeof(GameConfig).Name, ScriptableObject.CreateInstance<GameConfig>());
            Setup.Prefab("#InGameCamera", InGameCamera);
            Setup.Prefab("#Audiomanager", () =>
            {
                Audiomanager audio = new GameObject("#Audiomanager").AddComponent<Audiomanager>();
                audio.Music = Setup.Part<AudioMusic>(audio, "Music");
                return audio.gameObject;
            });

            foreach (Type type in Concrete(typeof(LivingEntity)).Where(t => t != typeof(Fish) && t != typeof(Predator) && !typeof(Baby).IsAssignableFrom(t)))
                Creatures.Add(Setup.Prefab("NPCS/" + type.Name, () => Creature(type)).GetComponent<LivingEntity>());
            Setup.Prefab("NPCS/EggSphere", Egg);
            Resources.Register(typeof(MaterialManager).Name, MaterialManager());

            foreach (string name in Names)
            {
                SceneManager.Register(name, () => Map(name));
                SceneManager.Register(name + "-halloween", () => Map(name + "-halloween"));
            }
        }

        /// <summary>
        /// A map scene: the Map with its quad tree root, sun, camera start, NPC and food
        /// generators, a spawn for each creature, the water surface and the floor (layer 8). Built
        /// as a scene file loads (every field set before the first Awake), also when a test calls it.
        /// </summary>
        public static Map Map(string scene = "Alpha map")
        {
            Map map = null;
            Engine.Load(() => map = Build(scene));
            return map;
        }

        private static Map Build(string scene)
        {
            // The network manager outlives the first scene; a map loaded without it (a test) makes it.
            if (CustomNetworkManager.Instance == null)
                Setup.NetworkManager();
            Map map = new GameObject("Map").AddComponent<Map>();
            map.gameObject.AddComponent<NpcGenerator>();
            FoodGenerator food = map.gameObject.AddComponent<FoodGenerator>();
            food.EndVector = new Vector3(Size, 0f, Size);
            food.BumphList = new List<Bumph> { Resources.Load<Bumph>("Food/Bumph") };
            food.ShrimpList = new List<Shrimp> { Resources.Load<Shrimp>("Food/Shrimp") };
            map.Root = Setup.Part<MapQuadTree>(map, "Root");
            map.Root._size = new Vector2(Size, Size);
            map.Sun = Setup.Part<Light>(map, "Sun");
            map.StartCameraRoot = Setup.Part<Transform>(map, "StartCameraRoot");
            map.StartCameraRoot.position = new Vector3(Size / 2, -5f, Size / 2);
            map.MaxDepth = Depth;
            map.IsHalloween = scene.EndsWith("-halloween");

            WaterLevel water = Setup.Fill(Setup.Part<WaterLevel>(map, "WaterLevel"));
            water.Bottom.AddComponent<Water>();
            // The surface splashes what crosses it: a trigger over the map's area, on the Ignore
            // Raycast layer (2) as triggers are kept out of rays.
            water.gameObject.layer = 2;
            BoxCollider surface = water.gameObject.AddComponent<BoxCollider>();
            surface.isTrigger = true;
            surface.center = new Vector3(Size / 2, 0f, Size / 2);
            surface.size = new Vector3(Size, 1f, Size);
            BoxCollider floor = Setup.Part<BoxCollider>(map, "Terrain");
            floor.gameObject.layer = 8;
            floor.center = new Vector3(Size / 2, -Depth, Size / 2);
            floor.size = new Vector3(Size, 1f, Size);
            // Its sand lookup (sand is splat layer 4), and the map's lights, probes and fog zone.
            floor.gameObject.AddComponent<Terrain>().terrainData = new TerrainData { size = new Vector3(Size, Depth, Size), alphamapLayers = 5 };
            floor.gameObject.AddComponent<TerrainUtilities>();
            Setup.Part<Light>(map, "Lamp").gameObject.AddComponent<LightInstance>();
            Setup.Part<Light>(map, "Caustics").gameObject.AddComponent<AnimatedProjector>().frames = new[] { new Texture2D { name = "Caustics0" }, new Texture2D { name = "Caustics1" } };
            Reflectionligting probes = (Reflectionligting)Serialized(Setup.Part<Reflectionligting>(map, "Reflections"));
            probes.map = map;
            probes.Step = Mathf.Sqrt(Size * Size / probes.Reflections);
            BoxCollider fogZone = Setup.Part<BoxCollider>(map, "FogReducer");
            fogZone.isTrigger = true;
            fogZone.center = new Vector3(Size / 4, -Depth + 5f, Size / 4);
            fogZone.size = new Vector3(20f, 10f, 20f);
            fogZone.gameObject.AddComponent<FogReducer>();

            map.NpcSpawns = new List<NPCSpawn>();
            int side = (int)Math.Ceiling(Math.Sqrt(Creatures.Count));
            for (int i = 0; i < Creatures.Count; i++)
            {
                NPCSpawn spawn = Setup.Part<NPCSpawn>(map, "[ALL] " + Creatures[i].name + " Spawn");
                spawn.fish = Creatures[i];
                spawn.range = 3f;
                spawn.transform.position = new Vector3((i % side + 0.5f) * Size / side, -Depth / 2, (i / side + 0.5f) * Size / side);
                map.NpcSpawns.Add(spawn);
            }
            return map;
        }

        /// <summary>The passive and active abilities that the code ties to a species: the ability
        /// casts the creature to it, or the species' script uses the ability or reads its meter.</summary>
        private static readonly Dictionary<Type, Type[]> Abilities = new Dictionary<Type, Type[]>
        {
            { typeof(Fugu), new[] { typeof(Inflated), typeof(Inflate) } }, { typeof(CuttleFish), new[] { typeof(Hypnose), typeof(InkB) } },
            { typeof(Turtle), new[] { typeof(AirBreather), typeof(TurtleHide) } }, { typeof(EvilKingCrab), new[] { typeof(CrabLeader), typeof(Pop) } },
            { typeof(PirateCrab), new[] { typeof(Alcoholism) } }, { typeof(AnglerFish), new[] { typeof(Attraction) } }, { typeof(MarineLizardWalkable), new[] { typeof(ColdBlood) } },
            { typeof(Megalograptus), new[] { typeof(Sting) } }, { typeof(Trilobite), new[] { typeof(SandHide) } }
        };

        /// <summary>The species that walk on the floor and the shore: their code finds the ground by
        /// a ray from their middle that reaches 0.3 (a lobster) to 0.5 of their size below it.</summary>
        private static readonly Type[] Walkers =
        {
            typeof(Crab), typeof(Lobster), typeof(MantisShrimp), typeof(Megalograptus), typeof(Leech), typeof(Turtle),
            typeof(Tomcofish), typeof(Penguin), typeof(Seal)
        };

        /// <summary>The damage actions of the species whose code names one other than a bite.</summary>
        private static readonly Dictionary<Type, ThingAction.Type> DamageActions = new Dictionary<Type, ThingAction.Type>
        {
            { typeof(Squid), ThingAction.Type.TentacleGrab }, { typeof(MantisShrimp), ThingAction.Type.Punch }
        };

        /// <summary>The display scripts on a creature's model bones by species; those of LivingEntity
        /// are on every species' bones that its own entries do not name.</summary>
        private static readonly Dictionary<Type, (string Bone, Type Script)[]> Display = new Dictionary<Type, (string, Type)[]>
        {
            { typeof(LivingEntity), new[] { ("Neck", typeof(FollowTargetRotation)), ("Tail", typeof(Tail)) } },
            { typeof(Placoderm), new[] { ("Tail", typeof(PlacedoermTail)) } },
            { typeof(Bibos), new[] { ("Tail", typeof(BibosRobotTail)) } },
            { typeof(MorayEel), new[] { ("Tail", typeof(SmoothTail)) } },
            { typeof(Pliosaurus), new[] { ("Neck", typeof(FollowTargetRotation2)), ("ChestFin", typeof(FollowTargetRotation3)) } },
            { typeof(Jellyfish), new[] { ("Body", typeof(RenderAfterImageEffects)) } },
            { typeof(Penguin), new[] { ("Body", typeof(NeoFurAsset)), ("Body", typeof(NeoFurFix)) } },
            { typeof(Mosasaurus), new[] { ((string)null, typeof(Sail)) } }
        };

        /// <summary>
        /// A creature prefab: its component on a Rigidbody with a collider, the model (child 0)
        /// with its Animation, skinned body and head bones with the Jaw and eyes, the Eater (mouth), the
        /// ViewRadius, the abilities and damage action the code ties to its species, and a part for
        /// each part-field of the species (AirBreathing on the creature itself, as the scripts get it).
        /// </summary>
        public static GameObject Creature(Type type)
        {
            LivingEntity entity = (LivingEntity)Thing(type, type.Name).GetComponent(type);
            // One of each species on a map (NpcGenerator keeps rarity x FishAmount alive), and a
            // drag that the swimmers' scripts replace with their own.
            entity.rarity = 1;
            entity.GetComponent<Rigidbody>().drag = 1f;
            // A walker's body is a quarter of its size across the middle, so that standing on the
            // floor it is within its ground ray's reach.
            if (Walkers.Any(w => w.IsAssignableFrom(type)))
                entity.GetComponent<SphereCollider>().radius = 0.25f;
            // Every species may be played; in Survival it starts from an egg, a shark live-born.
            typeof(LivingEntity).GetField("_isPlayable", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(entity, true);
            entity.SpawnType = entity is Shark ? LivingEntity.SurvivalSpawnType.LiveBirth : LivingEntity.SurvivalSpawnType.Egg;
            Animation model = Setup.Part<Animation>(entity, "Model");
            model.clip = new AnimationClip { name = "Idle" };
            Setup.Part<SkinnedMeshRenderer>(model, "Body");
            Transform head = Setup.Part<Transform>(Setup.Part<Transform>(model, "Neck"), "Head");
            Setup.Part<Jaw>(head, "Jaw");
            List<Eye> eyes = new List<Eye>();
            foreach (Eye.EyeType side in Enum.GetValues(typeof(Eye.EyeType)))
            {
                eyes.Add(Setup.Part<Eye>(head, "Eye" + side));
                eyes[eyes.Count - 1].Type = side;
                Setup.Part<MeshRenderer>(eyes[eyes.Count - 1], "Ball").sharedMaterial = EyeMaterial();
            }
            Eater eater = Setup.Part<Eater>(entity, "Eater");
            eater.transform.localPosition = Vector3.forward * 0.5f;
            eater.gameObject.AddComponent<SphereCollider>().isTrigger = true;
            Setup.Part<ViewRadius>(entity, "View");
            // The display scripts on its bones (a null bone: the creature itself).
            (string Bone, Type Script)[] own = Display.TryGetValue(type, out var parts) ? parts : new (string, Type)[0];
            foreach ((string bone, Type script) in own.Concat(Display[typeof(LivingEntity)].Where(d => own.All(o => o.Bone != d.Bone))))
                (bone == null ? entity.transform : model.transform.Find(bone) ?? Setup.Part<Transform>(model, bone)).gameObject.AddComponent(script);
            foreach (Type ability in Abilities.TryGetValue(type, out Type[] abilities) ? abilities : Type.EmptyTypes)
            {
                Component part = Part(entity.gameObject, ability.Name, ability);
                entity.Passive = part as Passive ?? entity.Passive;
                entity.Active = part as Active ?? entity.Active;
                // The active's icon: blank art named after it.
                if (part is Active active)
                    active.Icon = new Texture2D { name = ability.Name };
            }
            // The king's Pop spawns followers of its base kind.
            if (entity.Active is Pop pop)
                pop.PrefabToSpawn = Resources.Load<LivingEntity>("NPCS/" + type.BaseType.Name);
            if (DamageActions.TryGetValue(type, out ThingAction.Type damageAction))
                entity.DamageAction = damageAction;
            for (Type t = type; t != typeof(LivingEntity); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.FieldType == typeof(List<Eye>))
                        f.SetValue(entity, eyes);
                    else if (f.FieldType == typeof(AirBreathing))
                        f.SetValue(entity, entity.gameObject.AddComponent<AirBreathing>());
                    else if (f.FieldType == typeof(AutoTailSwim) || (f.IsPublic || f.IsDefined(typeof(SerializeField))) && typeof(MonoBehaviour).IsAssignableFrom(f.FieldType) && f.FieldType.Assembly == type.Assembly)
                        f.SetValue(entity, f.Name.EndsWith("Prefab") ? Engine.BuildAsset(() => Thing(f.FieldType, f.FieldType.Name).GetComponent(f.FieldType)) : Part(entity.gameObject, f.Name, f.FieldType));
                }
            // A procedural tail's bones: two, a unit apart, behind the creature (a bone's axis is
            // its -x, which the tail script turns toward the curve).
            foreach (AutoTailSwim swim in entity.GetComponentsInChildren<AutoTailSwim>(true))
            {
                Transform bone = Setup.Part<Transform>(swim, "Bone0"), tip = Setup.Part<Transform>(bone, "Bone1");
                bone.localPosition = Vector3.back;
                tip.localPosition = Vector3.left;
                Menus.Field(swim, "_children").SetValue(swim, new List<Transform> { bone, tip });
                Menus.Field(swim, "_distances").SetValue(swim, new List<float> { 1f, 1f });
            }
            Setup.Fill(entity, LivingEntityFields);
            foreach (MonoBehaviour part in entity.GetComponentsInChildren<MonoBehaviour>(true).Where(p => p != entity && !(p is ResourceReference)))
            {
                Setup.Fill(Serialized(part), LivingEntityFields);
                foreach (FieldInfo f in part.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public).Where(f => typeof(LivingEntity).IsAssignableFrom(f.FieldType) && f.FieldType.IsInstanceOfType(entity) && f.GetValue(part) == null))
                    f.SetValue(part, entity);
            }
            foreach (Renderer renderer in entity.GetComponentsInChildren<Renderer>(true).Where(r => r.sharedMaterial == null))
                renderer.sharedMaterial = Material(renderer.name);
            return entity.gameObject;
        }

        /// <summary>A child part holding a component of the type; a held ActiveThing (one that
        /// is let go later) has its component and collider off.</summary>
        private static Component Part(GameObject parent, string name, Type type)
        {
            Component part = Setup.Part(parent, name, type);
            if (part is ActiveThing held)
            {
                held.enabled = false;
                part.gameObject.AddComponent<SphereCollider>().enabled = false;
            }
            return part;
        }

        /// <summary>The fields of LivingEntity and its bases, which the creature's own code sets.</summary>
        private static readonly string[] LivingEntityFields = typeof(LivingEntity).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Select(f => f.Name).ToArray();

        /// <summary>An ActiveThing of the type on a Rigidbody (no gravity: the scripts apply it)
        /// with a sphere collider and its ResourceReference; a food also has its Animation.</summary>
        public static GameObject Thing(Type type, string name)
        {
            GameObject go = new GameObject(name);
            go.AddComponent<Rigidbody>().useGravity = false;
            go.AddComponent<SphereCollider>();
            go.AddComponent<ResourceReference>();
            Serialized(go.AddComponent(type));
            if (typeof(Food).IsAssignableFrom(type))
                go.AddComponent<Animation>();
            return go;
        }

        private static GameObject Action(Type type)
        {
            ThingAction action = (ThingAction)new GameObject(type.Name).AddComponent(type);
            action._Type = (ThingAction.Type)Enum.Parse(typeof(ThingAction.Type), type.Name);
            action.GetComponent<Animation>().clip = new AnimationClip { name = type.Name };
            return Setup.Fill(action).gameObject;
        }

        private static GameObject Egg()
        {
            GameObject egg = Thing(typeof(EggSphere), "EggSphere");
            egg.AddComponent<MeshRenderer>().sharedMaterial = Material("Egg");
            GameObject shell = Setup.Part<MeshRenderer>(egg, "Shell").gameObject;
            shell.GetComponent<MeshRenderer>().sharedMaterial = Material("Shell");
            shell.SetActive(false);
            return egg;
        }

        /// <summary>The in-game camera: Camera tagged MainCamera, the image effects it toggles,
        /// its AudioListener and the Animation the player's death plays.</summary>
        private static GameObject InGameCamera()
        {
            GameObject go = new GameObject("#InGameCamera") { tag = "MainCamera" };
            foreach (Type type in new[] { typeof(Camera), typeof(AudioListener), typeof(Animation), typeof(Bloom), typeof(SEGI), typeof(ScreenSpaceAmbientOcclusion), typeof(DepthOfField), typeof(Kino.Motion), typeof(VignetteAndChromaticAberration), typeof(GlobalFog), typeof(Fisheye) })
                go.AddComponent(type);
            Serialized(go.AddComponent<InGameCamera>());
            return go;
        }

        private static MaterialManager MaterialManager()
        {
            MaterialManager manager = ScriptableObject.CreateInstance<MaterialManager>();
            manager.name = typeof(MaterialManager).Name;
            manager.InvisibleMaterial = Material("Invisible");
            manager.NightSkybox = Material("NightSkybox");
            manager.ZombieEyeMaterial = Material("ZombieEye");
            manager.ZombieEyeMaterialRed = Material("ZombieEyeRed");
            manager.ExtrapolateCurve = new AnimationCurve();
            manager.WoundPrefabs = new List<DS_SkinnedDecals> { Engine.BuildAsset(() => new GameObject("Wounds").AddComponent<DS_SkinnedDecals>()) };
            manager.LoveParticle = Engine.BuildAsset(() => Setup.Part<ParticleSystem>(new GameObject("LoveParticle"), "Hearts").transform.parent.gameObject);
            manager.BabyPrefab = Engine.BuildAsset(() => Creature(typeof(Baby))).GetComponent<Baby>();
            return manager;
        }

        /// <summary>An eye's material with the eye shader's lid slide, iris offset, eye size and white.</summary>
        private static Material EyeMaterial()
        {
            Material eye = Material("Eye");
            eye.SetFloat("_vieckoSlide", 0f);
            eye.SetVector("_duhovkaOffset", new Vector4(0f, 0f, 0f, 0f));
            eye.SetFloat("_eyeScale", 1f);
            eye.SetColor("_bielkoColor", Color.white);
            return eye;
        }

        /// <summary>A Standard material: it has a main texture (the camouflage copies it).</summary>
        private static Material Material(string name)
        {
            Material material = new Material(Shader.Find("Standard")) { name = name };
            material.SetTexture("_MainTex", null);
            return material;
        }

        /// <summary>As Unity's serialization leaves them: no list or array field of the
        /// component is null.</summary>
        private static Component Serialized(Component component)
        {
            for (Type t = component.GetType(); t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && f.GetValue(component) == null && typeof(IList).IsAssignableFrom(f.FieldType))
                        f.SetValue(component, f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Activator.CreateInstance(f.FieldType));
            return component;
        }

        private static IEnumerable<Type> Concrete(Type root)
        {
            return root.Assembly.GetTypes().Where(t => root.IsAssignableFrom(t) && t != root && !t.IsAbstract).OrderBy(t => t.Name);
        }
    }
}
