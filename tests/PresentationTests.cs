using System;
using System.Linq;
using Assets.Code;
using Assets.Code.GameLogic;
using Assets.Code.GameLogic.Maps;
using Assets.Code.GameLogic.Things;
using Assets.Code.GameLogic.Things.Extensions;
using Assets.Code.GameLogic.Things.SpecialFishes;
using Assets.Code.GameLogic.Things.Water;
using Assets.Code.GameLogic.UI;
using Assets.Code.GameLogic.UI.Server;
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.Maps;
using Assets.Code.Shaders;
using Assets.Code.Things;
using Assets.Code.Things.Extensions;
using Assets.Code.UI;
using Example;
using NeoFurUnityPlugin;
using PlayWay.Water;
using UnityEngine;
using UnityEngine.Rendering;
using UnityStandardAssets.ImageEffects;
using Xunit;
using Controls = Assets.Code.UI.Settings.Controls;
using Map = Assets.Code.Maps.Map;
using Graphics = Assets.Code.GameLogic.UI.Settings.Graphics;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class PresentationTests : World
    {
        private readonly int _quality;
        private readonly float[] _graphics;
        private readonly bool _spectating = SpectateButton.IsSpectating;

        /// <summary>The graphics settings are static: each test leaves them as it found them.</summary>
        public PresentationTests()
        {
            _quality = Graphics.Quality;
            _graphics = Enum.GetValues(typeof(Graphics.Setting)).Cast<Graphics.Setting>().Select(Graphics.Get).ToArray();
        }

        public override void Dispose()
        {
            base.Dispose();
            foreach (Graphics.Setting s in Enum.GetValues(typeof(Graphics.Setting)))
                if (Graphics.Get(s) != _graphics[(int)s])
                    Graphics.Set(s, _graphics[(int)s]);
            if (Graphics.Quality != _quality)
                Graphics.Quality = _quality;
            LoadingScreen.SceneName = "MainMenu";
            SpectateButton.IsSpectating = _spectating;
        }

        /// <summary>A creature of the species, spawned as the NPC generator spawns it.</summary>
        private static T Spawn<T>(Vector3 at) where T : LivingEntity
        {
            return (T)NpcGenerator.SpawnFinal(Maps.Creatures.First(c => c.GetType() == typeof(T)), at, false, 1f);
        }

        /// <summary>A map scene built directly, its objects started, the camera at the origin;
        /// its generators idle (the tests place their own creatures).</summary>
        private static Map Build(string scene = "Alpha map")
        {
            Map map = Maps.Map(scene);
            Engine.Run(2);
            map.GetComponent<NpcGenerator>().StopAllCoroutines();
            map.GetComponent<FoodGenerator>().StopAllCoroutines();
            return map;
        }

        [Fact]
        public void AMapWithAPlayerAndNpcsRunsItsPresentationAndTheCameraFollowsThePlayer()
        {
            LoadingScreen.Load("Alpha map", null);
            Engine.Run(3);
            tk2dSlicedSprite overlay = Object.FindObjectOfType<LoadingScreen>().Background;
            // The loading screen holds the camera on the map for ten seconds and fades out in the last one.
            Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<LoadingScreen>() == null, 620));
            Assert.Equal(0f, overlay.color.a);
            Assert.Same(Map.Instance.StartCameraRoot, InGameCamera.Instance.transform.parent);

            LivingEntity player = Play.Pick("Tuna");
            LivingEntity npc = Object.FindObjectsOfType<LivingEntity>().First(e => e != player);
            Target.Instance.Thing = npc;
            Input.SetKey((KeyCode)Controls.Instance.Get(Controls.Setting.Forward), true);
            Engine.Run(120);

            // The camera left the map's start for the swimming player, behind and above it, looking at it.
            Transform camera = InGameCamera.Instance.transform;
            Assert.InRange(Vector3.Distance(camera.position, player.transform.position), 1f, 3.5f);
            Assert.True(camera.position.y > player.transform.position.y);
            Assert.True(Vector3.Dot(camera.forward, player.transform.position - camera.position) > 0f);
            // The sun follows the camera's depth; the target marker sits on the chosen NPC.
            float t = 1.15f + (5f + camera.position.y) / Map.Instance.MaxDepth;
            Assert.True(Color.Lerp(Map.Instance.FogColor, Map.Instance.SunColor, t) == Map.Instance.Sun.color);
            Assert.True(Target.Instance.transform.position == npc.transform.position);
            Assert.EndsWith("m", Object.FindObjectsOfType<tk2dTextMesh>().First(m => m.name == "distanceTextMesh").text);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TheInGameCameraFollowsTheGraphicsSettingsTheWaterSurfaceAndTheDepth()
        {
            Graphics.Quality = 3;
            Graphics.Set(Graphics.Setting.BLOOM, 1f);
            Graphics.Set(Graphics.Setting.OCCULUSION, 1f);
            Graphics.Set(Graphics.Setting.DEPTH_BLUR, 0f);
            Graphics.Set(Graphics.Setting.GLOBAL_ILLUMINATION, 0f);
            LoadingScreen.SceneName = "Beta map";
            Map map = Build("Beta map");
            InGameCamera camera = InGameCamera.Instance;
            Assert.True(camera.GetComponent<Bloom>().enabled && camera.GetComponent<VignetteAndChromaticAberration>().enabled);
            // Ambient occlusion stays off on the Beta map whatever the setting says.
            Assert.False(camera.GetComponent<ScreenSpaceAmbientOcclusion>().enabled || camera.GetComponent<SEGI>().enabled || camera.GetComponent<DepthOfField>().enabled);
            Graphics.Set(Graphics.Setting.DEPTH_BLUR, 1f);
            Graphics.Set(Graphics.Setting.GLOBAL_ILLUMINATION, 1f);
            Graphics.Quality = 2;
            Assert.True(camera.GetComponent<DepthOfField>().enabled && camera.GetComponent<Kino.Motion>().enabled && camera.GetComponent<SEGI>().enabled);
            Assert.False(camera.GetComponent<VignetteAndChromaticAberration>().enabled);
            Assert.Same(map.Sun, camera.GetComponent<SEGI>().sun);

            // Above the surface: far view with fog, no bloom, the sound above, the radial water grid.
            Water bottom = WaterLevel.Instance.Bottom.GetComponent<Water>();
            camera.transform.position = new Vector3(100f, 5f, 100f);
            Engine.Run(2);
            Assert.True(camera.IsAbove);
            Assert.Equal(2099f, camera.camera.farClipPlane);
            Assert.True(camera.GetComponent<GlobalFog>().enabled && camera.OverSurface.gameObject.activeSelf);
            Assert.False(camera.GetComponent<Bloom>().enabled || camera.UnderSurface.gameObject.activeSelf);
            Assert.Equal(WaterGeometry.Type.RadialGrid, bottom.Geometry.GeometryType);
            Assert.Equal(0.9f * 1.1f, map.Sun.intensity, 4);

            // 25 under it: near view, bloom as set, the uniform grid; the sun dims with depth.
            camera.transform.position = new Vector3(100f, -25f, 100f);
            Engine.Run(2);
            Assert.False(camera.IsAbove || camera.GetComponent<GlobalFog>().enabled);
            Assert.Equal(250f, camera.camera.farClipPlane);
            Assert.True(camera.GetComponent<Bloom>().enabled && camera.UnderSurface.gameObject.activeSelf);
            Assert.Equal(WaterGeometry.Type.UniformGrid, bottom.Geometry.GeometryType);
            float t = 1.15f + (5f - 25f) / map.MaxDepth;
            Assert.True(Color.Lerp(map.FogColor, map.SunColor, t) == map.Sun.color);
            Assert.Equal(Mathf.Lerp(0.25f, 0.9f, t) * map.Lightness, map.Sun.intensity, 4);

            // A power-hosting server draws nothing.
            ServerSettings.Instance[ServerSettings.B.PowerHosting] = true;
            Engine.Run(1);
            Assert.False(camera.camera.enabled);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void AHalloweenMapHasTheNightSkyZombieEyesAndTheCameraRedrawsItsAfterEffectsEveryFiveSeconds()
        {
            Gameplay.Instance.GameMode = Gameplay.Mode.Halloween;
            Material sky = RenderSettings.skybox;
            Build();
            Assert.Same(MaterialManager.Asset.NightSkybox, RenderSettings.skybox);
            RenderSettings.skybox = sky;
            // A creature that is no zombie looks out of zombie eyes.
            Tuna tuna = Spawn<Tuna>(new Vector3(-2f, -3f, 2f));
            Engine.Run(1);
            Assert.Same(MaterialManager.Asset.ZombieEyeMaterial, tuna.GetComponentInChildren<Eye>().DefaultMaterial);

            // A jellyfish's body is drawn after the image effects, into each new buffer.
            Jellyfish jelly = Spawn<Jellyfish>(new Vector3(2f, -3f, 2f));
            Engine.Run(1);
            Renderer body = jelly.GetComponentInChildren<RenderAfterImageEffects>().GetComponent<Renderer>();
            CommandBuffer first = InGameCamera.CommandBufferAfterImageEffects;
            Assert.Contains(first.Commands, c => c.Name == "DrawRenderer" && ReferenceEquals(c.Args[0], body));
            Engine.Run(300);
            Assert.NotSame(first, InGameCamera.CommandBufferAfterImageEffects);
            Assert.Contains(InGameCamera.CommandBufferAfterImageEffects.Commands, c => c.Name == "DrawRenderer" && ReferenceEquals(c.Args[0], body));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TheCameraStartsSetForItsSideAndKeepsRedrawingAfterBeingSwitchedOffAndOn()
        {
            // An effect drawn after the image effects that starts before the camera exists.
            Renderer body = new GameObject("Glow").AddComponent<MeshRenderer>();
            body.gameObject.AddComponent<RenderAfterImageEffects>();
            Engine.Run(1);
            Build();
            InGameCamera camera = InGameCamera.Instance;
            // Started at the surface's level, it is set for under water.
            Assert.False(camera.IsAbove || camera.GetComponent<GlobalFog>().enabled);
            Assert.Equal(250f, camera.camera.farClipPlane);

            // Switched off and on, it still renews its buffer every five seconds.
            InGameCamera.Enabled = false;
            Engine.Run(1);
            InGameCamera.Enabled = true;
            CommandBuffer before = InGameCamera.CommandBufferAfterImageEffects;
            Engine.Run(310);
            Assert.NotSame(before, InGameCamera.CommandBufferAfterImageEffects);

            // Once drawn after its wait, the effect is drawn again on each entry into the water.
            Engine.Run(600);
            Func<int> draws = () => InGameCamera.CommandBufferAfterImageEffects.Commands.Count(c => c.Name == "DrawRenderer" && ReferenceEquals(c.Args[0], body));
            camera.transform.position = new Vector3(100f, 5f, 100f);
            Engine.Run(2);
            int drawn = draws();
            camera.transform.position = new Vector3(100f, -25f, 100f);
            Engine.Run(2);
            Assert.Equal(drawn + 1, draws());
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TheSpectatorCameraFliesOnTheKeysAndLeavesWhenSpectatingEnds()
        {
            Build();
            Object.FindObjectOfType<SpectateButton>().GetComponent<tk2dUIItem>().SimulateClick();
            Camera camera = InGameCamera.Instance.camera;
            Assert.NotNull(camera.GetComponent<SpectateController>());
            Assert.True(MySpectator.Instance.gameObject.activeSelf);

            Input.SetKey((KeyCode)Controls.Instance.Get(Controls.Setting.Forward), true);
            Input.mouseScrollDelta = new Vector2(0f, 30f);
            Engine.Run(60);
            Assert.True(camera.transform.position.z > 1f);
            Assert.True(camera.fieldOfView > 60f);
            Input.SetKey(KeyCode.F1, true);
            Input.SetKey(KeyCode.KeypadPlus, true);
            Engine.Run(1);
            Assert.Equal(0.85f, Time.timeScale, 4);

            SpectateButton.IsSpectating = false;
            Engine.Run(2);
            Assert.Null(camera.GetComponent<SpectateController>());
            Assert.False(MySpectator.Instance.gameObject.activeSelf);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TheMapsLightsProbesAndFogZoneFollowTheCameraAndTheQuality()
        {
            Graphics.Quality = 3;
            Graphics.Set(Graphics.Setting.SUNSHAFTS, 1f);
            Map map = Build();
            InGameCamera camera = InGameCamera.Instance;
            camera.transform.position = new Vector3(50f, -35f, 50f);
            Engine.Run(60);
            float reduced = camera.FogReduce;
            Assert.InRange(reduced, 0.3f, 0.5f);
            camera.transform.position = new Vector3(100f, -5f, 100f);
            Engine.Run(10);
            Assert.InRange(camera.FogReduce, 0.01f, reduced - 0.05f);

            // A probe every 20 units, 10 above the floor; a new grid each time quality 4 turns it on.
            Reflectionligting reflections = map.GetComponentInChildren<Reflectionligting>();
            Assert.Equal(100, reflections.Probes.Count);
            Assert.True(reflections.Probes[0].transform.position == new Vector3(10f, -29.5f, 10f));
            Graphics.Quality = 4;
            Assert.True(reflections.gameObject.activeSelf);
            Engine.Run(1);
            Assert.Equal(100, reflections.GetComponentsInChildren<ReflectionProbe>().Length);

            // The lamp's hard shadows need quality 3 and sun shafts; below quality 2 it is off.
            Light lamp = map.transform.Find("Lamp").GetComponent<Light>();
            Assert.Equal(LightShadows.Hard, lamp.shadows);
            Graphics.Set(Graphics.Setting.SUNSHAFTS, 0f);
            Assert.Equal(LightShadows.None, lamp.shadows);
            Graphics.Quality = 1;
            Assert.False(lamp.gameObject.activeSelf || reflections.gameObject.activeSelf);

            // The caustics change frame 30 times a second.
            AnimatedProjector caustics = map.GetComponentInChildren<AnimatedProjector>();
            Texture shown = caustics.GetComponent<Light>().cookie;
            Engine.Run(2);
            Assert.Contains(caustics.frames, f => f == shown);
            Assert.NotSame(shown, caustics.GetComponent<Light>().cookie);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TheCreaturesBonesTailsAndEyesFollowTheBody()
        {
            Build();
            Tuna tuna = Spawn<Tuna>(new Vector3(3f, -3f, 3f));
            Placoderm placoderm = Spawn<Placoderm>(new Vector3(-3f, -3f, 3f));
            Bibos bibos = Spawn<Bibos>(new Vector3(3f, -3f, -3f));
            Mosasaurus mosasaurus = Spawn<Mosasaurus>(new Vector3(-3f, -3f, -3f));
            Engine.Run(1);
            // Held still, their AI no longer turning them.
            foreach (LivingEntity e in new LivingEntity[] { tuna, placoderm, bibos, mosasaurus })
            {
                e.enabled = false;
                e.GetComponent<Rigidbody>().isKinematic = true;
            }
            Engine.Run(3);
            tuna.transform.rotation = placoderm.transform.rotation = mosasaurus.transform.rotation = Quaternion.identity;
            placoderm.IsSwimming = bibos.IsSwimming = true;
            tuna.TargetRotation = Quaternion.Euler(0f, 90f, 0f);
            tuna.Anger = 1f;
            tuna.Focus = 1f;
            Engine.Run(90);

            // The neck turned to the aim; the eyes grew for the small body, tilted with anger and
            // moved the iris to the focus.
            Assert.InRange(Vector3.Angle(tuna.transform.Find("Model/Neck").forward, Vector3.right), 0f, 5f);
            Eye eye = tuna.GetComponentsInChildren<Eye>().First(e => e.Type == Eye.EyeType.Left);
            Assert.True(eye.transform.localScale == Vector3.one * (2f - 1f / 1.2f));
            Assert.InRange(eye.transform.localEulerAngles.z, 30f, 45f);
            Assert.Equal(0.075f, eye._currentBlock.GetVector("_duhovkaOffset").x, 4);
            Assert.Equal(-1f, eye._currentBlock.GetFloat("_flip"));

            // A turn: each tail lags up to 45° toward the pose ten frames back, by its strength
            // (0.75; the placoderm's 30% of it while it swims); the robot tail spins 6 times as fast.
            Transform tunaTail = tuna.transform.Find("Model/Tail"), placodermTail = placoderm.transform.Find("Model/Tail");
            Assert.True(Quaternion.Angle(tunaTail.rotation, tuna.transform.rotation) < 2f);
            tuna.transform.rotation = placoderm.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
            Engine.Run(1);
            Assert.InRange(Quaternion.Angle(tunaTail.rotation, tuna.transform.rotation), 0.75f * 45f - 2f, 0.75f * 45f + 2f);
            Assert.InRange(Quaternion.Angle(placodermTail.rotation, placoderm.transform.rotation), 0.3f * 0.75f * 45f - 1f, 0.3f * 0.75f * 45f + 1f);
            Assert.Equal(6f, bibos.GetComponentInChildren<BibosRobotTail>().speed);
            Assert.Equal(0.3f, bibos.SwimAnimSpeedModifier);

            // A procedural tail's bones aim back along a sine curve, sideways or, flipped, up and down.
            AutoTailSwim swim = mosasaurus.GetComponentInChildren<AutoTailSwim>();
            Transform[] bones = { swim.transform.Find("Bone0"), swim.transform.Find("Bone0/Bone1") };
            Func<Transform, Vector3> aim = b => b.rotation * Quaternion.Inverse(Quaternion.Euler(-90f, 90f, 0f)) * Vector3.forward;
            Assert.All(bones, b => Assert.True(aim(b).z < -0.5f && Mathf.Abs(aim(b).y) < 0.05f && Mathf.Abs(aim(b).x) > 0.1f));
            swim.FlipToHorizontal = true;
            Engine.Run(1);
            Assert.All(bones, b => Assert.True(aim(b).z < -0.5f && Mathf.Abs(aim(b).x) < 0.05f && Mathf.Abs(aim(b).y) > 0.1f));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ACreaturesRenderersSwitchWithDistanceAndCarryItsWoundsSprintSailAndFur()
        {
            Build();
            Tuna near = (Tuna)NpcGenerator.SpawnFinal(Maps.Creatures.OfType<Tuna>().First(), new Vector3(3f, -3f, 3f), false, 0.5f);
            Tuna far = Spawn<Tuna>(new Vector3(150f, -3f, 150f));
            Mosasaurus mosasaurus = Spawn<Mosasaurus>(new Vector3(150f, -20f, 150f));
            Penguin penguin = Spawn<Penguin>(new Vector3(-3f, -3f, 3f));
            Engine.Run(1);

            // Near, the skinned body, wounds and sprint burst show; far, the still low-detail copy.
            Assert.Equal(new[] { true, false, true, true }, near.GetDetailRenderers.Select(r => r.gameObject.activeSelf));
            Assert.Equal(new[] { false, true, false, false }, far.GetDetailRenderers.Select(r => r.gameObject.activeSelf));
            Assert.True(Quaternion.Angle(Quaternion.Euler(-90f, 0f, 0f), far.GetDetailRenderers[1].transform.localRotation) < 0.01f);

            // At most ten wounds; the oldest goes first.
            for (int i = 0; i < 12; i++)
                near.WoundDecals.AddProjector(Vector3.forward, near.transform.position, Vector3.one, Vector3.up);
            System.Collections.IList wounds = (System.Collections.IList)typeof(DecalRenderer).GetField("m_DecalProjectors", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(near.WoundDecals);
            Assert.Equal(10, wounds.Count);
            near.WoundDecals.RemoveOldest();
            Assert.Equal(9, wounds.Count);

            // A small swimmer's sprint bubbles for as many seconds as it has energy.
            near.IsSwimming = true;
            near.Energy = 0.5f;
            near.IsSprinting = true;
            Assert.True(near.SprintRender.PS.emission.enabled);
            Engine.Run(40);
            Assert.False(near.SprintRender.PS.emission.enabled);

            // The sail sets the mosasaurus' drag; the penguin's fur is drawn for the in-game camera.
            Assert.Equal(0.1f * mosasaurus.GetComponent<Sail>().Drag * Fish.DragBoost, mosasaurus.GetComponent<Rigidbody>().drag, 4);
            Assert.Same(InGameCamera.Instance.camera, penguin.GetComponentInChildren<NeoFurAsset>().data.sceneCamera);
            Assert.Null(penguin.GetComponentInChildren<NeoFurFix>());
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ABigFishBreaksIntoARagdollOfItsNamedBonesWhenItDies()
        {
            Graphics.Set(Graphics.Setting.RAGDOLLS, 1f);
            Build();
            Tuna tuna = Spawn<Tuna>(new Vector3(3f, -3f, 3f));
            tuna.MinSize = 1f;
            Engine.Run(1);
            tuna.TakeDamage(1e9f, tuna, LivingEntity.DamageType.Normal);
            Engine.Run(1);
            float mass = tuna.GetComponent<Rigidbody>().mass;

            // Head and tail hang on the body's hinges, the jaw on the head's; each level passes on 0.7 of the mass.
            Transform model = tuna.transform.Find("Model");
            Rigidbody head = model.Find("Neck/Head").GetComponent<Rigidbody>(), jaw = model.Find("Neck/Head/Jaw").GetComponent<Rigidbody>(), tail = model.Find("Tail").GetComponent<Rigidbody>();
            Assert.Contains(head, tuna.GetComponents<HingeJoint>().Select(h => h.connectedBody));
            Assert.Contains(tail, tuna.GetComponents<HingeJoint>().Select(h => h.connectedBody));
            Assert.Same(jaw, head.GetComponent<HingeJoint>().connectedBody);
            Assert.Equal(mass * 0.49f / 2f, head.mass, 4);
            Assert.Equal(mass * 0.7f / 2f, tail.mass, 4);
            Assert.True(jaw.GetComponent<SphereCollider>().center == new Vector3(-0.1f, 0f, 0f));
            JointLimits limits = tuna.GetComponents<HingeJoint>().First(h => h.connectedBody == head).limits;
            Assert.Equal((-10f, 30f), (limits.min, limits.max));
            Assert.False(model.Find("Tail").GetComponent<Tail>().enabled);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TheSandUnderAPointIsReadFromTheTerrainsLayersOrTheVoxels()
        {
            Build();
            // The map's floor: a unity terrain, sand is its fifth layer (the stand-in paints none).
            RaycastHit hit;
            Assert.True(Physics.Raycast(new Vector3(50f, -10f, 50f), Vector3.down, out hit, 100f, 256));
            Assert.Equal(0f, hit.collider.GetComponent<TerrainUtilities>().GetSandAmount(hit.point));

            // A voxel terrain: one voxel a unit from its corner, sand is material 0.
            GameObject volume = new GameObject("Volume");
            volume.transform.position = new Vector3(10f, 0f, 10f);
            Cubiquity.MaterialSet voxel = new Cubiquity.MaterialSet();
            voxel.weights[0] = 204;
            volume.AddComponent<Cubiquity.TerrainVolume>().data.SetVoxel(3, 1, 4, voxel);
            TerrainUtilities sand = volume.AddComponent<TerrainUtilities>();
            Engine.Run(1);
            Assert.Equal(0.8f, sand.GetSandAmount(new Vector3(13.5f, 1.9f, 14.2f)), 4);
            Assert.Equal(0f, sand.GetSandAmount(new Vector3(12.5f, 1.9f, 14.2f)));

            // A unity terrain without a fifth layer has no sand to read.
            GameObject plain = new GameObject("Plain");
            plain.AddComponent<Terrain>().terrainData = new TerrainData { alphamapLayers = 4 };
            TerrainUtilities none = plain.AddComponent<TerrainUtilities>();
            Engine.Run(1);
            Assert.Throws<IndexOutOfRangeException>(() => none.GetSandAmount(Vector3.zero));
        }

        [Fact]
        public void TheAttackPointCurvesAroundTheDefenderAndTheEscapePointLeadsAway()
        {
            Transform attacker = new GameObject("Attacker").transform, defender = new GameObject("Defender").transform;
            // From straight behind, straight in.
            attacker.position = new Vector3(0f, 0f, -10f);
            Assert.True(BezierTest.GetAttackPoint(attacker, defender, Vector3.back) == new Vector3(0f, 0f, -4.9f));
            Assert.True(BezierTest.GetEscapePoint(defender, attacker) == new Vector3(0f, 0f, 0.3f));
            // From the right side, around behind its tail.
            attacker.position = new Vector3(10f, 0f, 0f);
            Vector3 point = BezierTest.GetAttackPoint(attacker, defender, Vector3.back);
            Assert.Equal(6.201f, point.x, 3);
            Assert.Equal(-1.8585f, point.z, 3);
        }

        [Fact]
        public void QueuedActionsRunOnceAndEffectsSpawnByName()
        {
            Build();
            int frame = 0, fixedStep = 0, delayed = 0;
            RunOnUnity.RunDelayed(0.5f, () => delayed++);
            RunOnUnity.RunFrame(() => frame++);
            RunOnUnity.RunFixed(() => fixedStep++);
            Engine.Run(40);
            Assert.Equal((1, 1, 1), (frame, fixedStep, delayed));

            // Queued from another thread while frames run, every action runs.
            int queued = 1;
            System.Threading.Thread queuer = new System.Threading.Thread(() =>
            {
                System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
                for (; clock.ElapsedMilliseconds < 300; queued++)
                    RunOnUnity.RunFrame(() => frame++);
            });
            queuer.Start();
            while (queuer.IsAlive)
                Engine.Step();
            queuer.Join();
            Engine.Step();
            Assert.Equal(queued, frame);

            GameObject ink = GFX.Instance.Spawn("Inkoust", new Vector3(1f, 2f, 3f), Quaternion.Euler(0f, 90f, 0f));
            Assert.True(ink.transform.position == new Vector3(1f, 2f, 3f));
            Assert.Equal(90f, ink.transform.eulerAngles.y, 3);
            Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => GFX.Instance.Spawn1("Nothing", Vector3.zero, Vector3.zero));
        }
    }
}
