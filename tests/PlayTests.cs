using System;
using System.Linq;
using Assets.Code;
using Assets.Code.GameLogic;
using Assets.Code.GameLogic.Things.SpecialFishes;
using Assets.Code.GameLogic.UI;
using Assets.Code.GameLogic.UI.Extensions;
using Assets.Code.GameLogic.UI.Server;
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.Maps;
using Assets.Code.Things;
using Assets.Code.Things.Foods;
using Assets.Code.UI;
using Assets.Code.UI.Extensions;
using Example;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>How a user starts playing; public so other tests get a map with the player's creature.</summary>
    public static class Play
    {
        /// <summary>
        /// From the main menu (behind the licence check) "New game" loads the single-player map
        /// through the loading screen; then the creature is picked in the open in-game menu (Pick).
        /// Returns the player's creature.
        /// </summary>
        public static LivingEntity Start(string creature)
        {
            Engine.Load(() => Menus.MainMenu(false));
            Engine.Step();
            Object.FindObjectsOfType<NewGameClick>().First(n => !n.StartTutorial).GetComponent<tk2dUIItem>().SimulateClick();
            Assert.True(Engine.RunUntil(() => Map.Instance != null && Object.FindObjectOfType<LoadingScreen>() == null, 700));
            return Pick(creature);
        }

        /// <summary>
        /// The quick way for tests that begin in play: the map scene built at once (Maps.Map, no
        /// menu or loading screen; NPCs come after ~125 frames), then Pick.
        /// </summary>
        public static LivingEntity OnMap(string creature, string map = "River map", bool grown = false)
        {
            Maps.Map(map);
            Engine.Step();
            // Grown even where the mode starts the player from tiny (Survival).
            if (grown)
                Gameplay.Instance[Gameplay.B.StartFromTiny] = false;
            return Pick(creature);
        }

        /// <summary>
        /// In the open in-game menu: a click on the creature select lists the creatures, clicks on
        /// the shown ones move the carousel to the named one, Play spawns it. Returns the
        /// player's creature, a frame after it is spawned.
        /// </summary>
        public static LivingEntity Pick(string creature)
        {
            FishSelectFilterButton filter = Object.FindObjectOfType<FishSelectFilterButton>();
            filter.GetComponent<tk2dUIItem>().SimulateClick();
            Engine.Step();
            Select(filter, creature);
            PlayerController played = PlayerController.Instance;
            filter.PlayButton.GetComponent<tk2dUIItem>().SimulateClick();
            Engine.RunUntil(() => PlayerController.Instance != null && PlayerController.Instance != played, 5);
            Engine.Step();
            return PlayerController.Instance.CurrentLivingEntity;
        }

        /// <summary>Clicks along the listed creatures (only the near ones show) to the named one.</summary>
        public static void Select(FishSelectFilterButton filter, string creature)
        {
            FishSelectButton[] all = filter.parentSlider.GetComponentsInChildren<FishSelectButton>(true).Where(b => b.ThisLivingEntity != null).ToArray();
            int target = System.Array.FindIndex(all, b => b.ThisLivingEntity.name == creature);
            while (filter.Selected != target)
            {
                all.Where(b => b.gameObject.activeInHierarchy).OrderBy(b => System.Math.Abs(System.Array.IndexOf(all, b) - target)).First().GetComponent<tk2dUIItem>().SimulateClick();
                Engine.Step();
            }
        }
    }

    public class PlayTests : World
    {
        [Fact]
        public void SpawnPlaysThePickedCreatureAtOneOfItsSpawns()
        {
            LivingEntity player = Play.Start("Shark");

            Assert.Equal("Shark", FishSelectButton.CurrentlySelectedLivingEntity.name);
            Assert.IsType<Shark>(player);
            Assert.Same(player.gameObject, PlayerController.Instance.gameObject);
            Assert.True(player.IsMyPlayer && player.IsContolledExternaly);
            Assert.Contains(Map.Instance.ActiveSpawns[FishSelectButton.CurrentlySelectedLivingEntity], s => Vector3.Distance(s.transform.position, player.Home) <= s.range * 1.3f);
            Assert.True(PlaytimeMenu.STATE);
            Assert.Single(Object.FindObjectsOfType<PlayerController>());
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void KeysSwimSprintTurnLookAndZoomWhileTheCameraFollowsAndTheMenuPauses()
        {
            LivingEntity player = Play.OnMap("Salmon");
            Rigidbody body = player.GetComponent<Rigidbody>();
            Transform camera = InGameCamera.Instance.transform;
            Vector3 start = player.transform.position;

            Input.SetKey(KeyCode.W, true);
            Engine.Run(90);
            float swimming = body.velocity.magnitude;
            Assert.True(player.IsSwimming && Vector3.Dot(player.transform.position - start, Vector3.forward) > 0.05f);
            Assert.InRange(Vector3.Distance(camera.position, player.transform.position), 1f, 4f);
            Assert.True(Vector3.Dot(camera.position - player.transform.position, player.transform.forward) < 0f);

            Input.SetKey(KeyCode.LeftShift, true);
            Engine.Run(60);
            Assert.True(player.IsSprinting && body.velocity.magnitude > swimming * 3f && player.Energy < 1f);
            Assert.Equal(player.Energy * 50f, MyEnergy.Instance.slided.dimensions.x, 1);
            Input.SetKey(KeyCode.LeftShift, false);
            Input.SetAxis("Mouse X", 3f);
            Engine.Run(30);
            Input.SetAxis("Mouse X", 0f);
            Input.SetKey(KeyCode.W, false);
            Engine.Run(30);
            Assert.False(player.IsSprinting || player.IsSwimming);
            // 3 degrees a frame of steering; the body follows at its turn speed.
            Assert.Equal(90f, player.TargetRotation.eulerAngles.y, 0);
            Assert.InRange(player.transform.eulerAngles.y, 5f, 90f);

            // Looking around (middle mouse) swings the camera in front of the creature.
            Input.SetKey(KeyCode.Mouse2, true);
            Engine.Run(60);
            Assert.True(Vector3.Dot(camera.position - player.transform.position, player.transform.forward) > 0f);
            Input.SetKey(KeyCode.Mouse2, false);
            Engine.Run(60);
            float near = Vector3.Distance(camera.position, player.transform.position);
            for (int i = 0; i < 4; i++)
            {
                Input.SetKey(KeyCode.KeypadPlus, true);
                Engine.Step();
                Input.SetKey(KeyCode.KeypadPlus, false);
                Engine.Step();
            }
            Engine.Run(60);
            Assert.True(Vector3.Distance(camera.position, player.transform.position) > near * 1.6f);

            // The menu key opens the menu and, offline with a creature, pauses the game.
            Input.SetKey(KeyCode.Tab, true);
            Engine.Step();
            Input.SetKey(KeyCode.Tab, false);
            Vector3 paused = player.transform.position;
            Engine.Run(10);
            Assert.True(!PlaytimeMenu.STATE && PlaytimeMenu.Instance.Menu.activeSelf && Time.timeScale == 0f);
            Assert.Equal(paused, player.transform.position);
            Input.SetKey(KeyCode.Tab, true);
            Engine.Step();
            Input.SetKey(KeyCode.Tab, false);
            Assert.True(PlaytimeMenu.STATE && !PlaytimeMenu.Instance.Menu.activeSelf && Time.timeScale == 1f);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void EatingFoodGivesExperienceThatRaisesLevelScaleAndTheHud()
        {
            LivingEntity player = Play.OnMap("Salmon");
            Assert.Equal(0.02f, player.GetRequiredExp(), 4);
            float health = player.Health;
            player.Health = health / 2;

            // A piece worth 5 in front of the mouth, eaten with the consume key: 0.005 x 5 of
            // experience, 0.005 over the 0.02 the first level needs.
            Food meat = Object.Instantiate(Resources.Load<GameObject>("Food/Meat/Meat1"), player._eater.transform.position + player.transform.forward * 0.1f, Quaternion.identity).GetComponent<Food>();
            meat.BonusValue = 5f;
            meat.CanBeSuckedIn = true;
            Input.SetKey(KeyCode.Mouse1, true);
            Assert.True(Engine.RunUntil(() => !meat.CanBeEaten, 200));
            Input.SetKey(KeyCode.Mouse1, false);
            Engine.Step();

            Assert.Equal(2, player.Level);
            Assert.Equal(0.005f, player.Experience, 4);
            Assert.Equal(0.2f + 0.033f, player.Scale, 4);
            Assert.Equal(health / 2 + 0.025f * 2 + 0.025f / 3f * meat.MaxHealth, player.Health, 4);
            Assert.Equal("2", MyExperience.Instance.LevelLabel.text);
            Assert.Equal(0.005f / player.GetRequiredExp() * 50f, MyExperience.Instance.slided.dimensions.x, 2);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void BitesHurtNpcAndPlayerTheControllerShowsThemAndHealthComesBack()
        {
            LivingEntity player = Play.OnMap("Salmon");
            LivingEntity prey = Npc("Trout", 0.2f);
            prey.transform.position = player._eater.transform.position + player.transform.forward * 0.15f;
            float full = prey.Health;

            // The damage key opens the jaws; on release they close on what is in the mouth:
            // teeth on leather do 1.3 times the damage of the scale.
            Input.SetKey(KeyCode.Mouse0, true);
            Engine.Run(20);
            Input.SetKey(KeyCode.Mouse0, false);
            Assert.True(Engine.RunUntil(() => prey.Health < full, 30));
            Assert.Equal(LivingEntity.CalculateDamage(0.2f) * player.DamageStat * 1.3f, full - prey.Health, 6);
            Assert.Same(prey, Target.Instance.Thing);
            Assert.Contains(Object.FindObjectsOfType<BonusLabel>(), l => l.Text == "0.1" && l.Mesh.scale.x == 1.5f);

            // An NPC's bite hurts the player; the controller flashes the blood effect.
            LivingEntity shark = Npc("Shark", 0.6f);
            Bite(shark, player);
            Assert.True(player.Health < player.MaxHealth && !player.Dead);
            Assert.True(Object.FindObjectsOfType<BonusScreenEffect>().Length > 0);
            Object.Destroy(shark.gameObject);
            // Two seconds after the last hit (Easy) health comes back.
            Assert.True(Engine.RunUntil(() => player.Health == player.MaxHealth, 400));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void AHitShowsStrongerWhenTheAttackersBeakMeetsThePlayersPlate()
        {
            LivingEntity player = Play.OnMap("Salmon");
            player.Skin = ActiveThing.SkinType.Plate;
            player.Mouth = ActiveThing.MouthType.Beak;
            LivingEntity attacker = Npc("Trout", 0.2f);
            foreach (ActiveThing.MouthType mouth in new[] { ActiveThing.MouthType.Beak, ActiveThing.MouthType.Empty })
            {
                attacker.Mouth = mouth;
                player.TakeDamage(0.05f, attacker, LivingEntity.DamageType.Normal);
                Engine.Step();
                BonusLabel popup = Object.FindObjectsOfType<BonusLabel>().Last(l => l.Text == "-5");
                Assert.Equal(mouth == ActiveThing.MouthType.Beak ? 1.5f : 1f, popup.Mesh.scale.x);
                Object.DestroyImmediate(popup.gameObject);
            }
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void DeathBreaksIntoMeatSpectatesCountsDownAndTheNextCreatureIsPicked()
        {
            LivingEntity player = Play.OnMap("Salmon");
            LivingEntity shark = Npc("Shark", 5f);
            Bite(shark, player);
            Assert.True(player.Dead);
            Engine.Step();
            Assert.True(PlayerController.Instance == null);
            Assert.True(SpectateButton.IsSpectating && PlaytimeMenu.STATE);
            Assert.NotNull(Camera.main.GetComponent<SpectateController>());
            Assert.True(MySpectator.Instance.gameObject.activeSelf);
            Assert.Equal("Respawn in 5", MyFishState.Instance.RespawnLabel.text);

            // The predator's next bite tears the body into meat.
            int meat = Object.FindObjectsOfType<Meat>().Length;
            Bite(shark, player);
            Assert.True(Engine.RunUntil(() => player == null, 2));
            Assert.True(Object.FindObjectsOfType<Meat>().Length > meat);

            // Five seconds later the menu opens for the next creature.
            Assert.True(Engine.RunUntil(() => !PlaytimeMenu.STATE, 320));
            Assert.True(MyFishState.RespawnTimer <= 0f);
            LivingEntity next = Play.Pick("Trout");
            Assert.IsType<Trout>(next);
            Assert.True(Camera.main.GetComponent<SpectateController>() == null);
            Assert.False(MySpectator.Instance.gameObject.activeSelf);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void AModePlaysOnlyTheCreaturesItLetsBePlayed()
        {
            PlayerPrefs.SetInt("GameMode", (int)Gameplay.Mode.Golden_rush);
            Maps.Map("River map");
            Engine.Step();
            FishSelectFilterButton filter = Object.FindObjectOfType<FishSelectFilterButton>();
            filter.GetComponent<tk2dUIItem>().SimulateClick();
            Engine.Step();
            Play.Select(filter, "Salmon");
            filter.PlayButton.GetComponent<tk2dUIItem>().SimulateClick();
            Engine.Run(3);
            Assert.True(PlayerController.Instance == null);
            Assert.IsType<Goldfish>(Play.Pick("Goldfish"));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void PickingAnotherCreatureWhilePlayingReplacesThePlayedOne()
        {
            LivingEntity first = Play.OnMap("Salmon");
            Input.SetKey(KeyCode.Tab, true);
            Engine.Step();
            Input.SetKey(KeyCode.Tab, false);

            LivingEntity second = Play.Pick("Trout");
            Assert.True(first.Dead);
            Assert.IsType<Trout>(second);
            Assert.Single(Object.FindObjectsOfType<PlayerController>());
            Assert.True(PlaytimeMenu.STATE && Time.timeScale == 1f);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void HostedPickAsksTheServerWhichGivesTheLocalPlayerItsController()
        {
            Maps.Map("River map");
            CustomNetworkManager.Instance.CustomHost("Test", 4, "River map", Gameplay.Mode.ALL, "");
            Engine.Run(3);
            CustomNetworkManager.Instance.LoadedServerSettings.FishSpawnsEnabled["Salmon"] = new ServerSettingsMessage.FishSetting { AllowPlayerSpawn = true };

            LivingEntity player = Play.Pick("Salmon");
            Assert.IsType<Salmon>(player);
            Assert.True(player.isLocalPlayer);
            Assert.Same(player, CustomNetworkManager.Instance.Players[CustomNetworkManager.Instance.ServerToLocalClientConnection].LivingEntity);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ExperienceRaisesAtMostFiveLevelsAtOnceUpToTheMaxLevelAndLevelsSetTheScale()
        {
            LivingEntity player = Play.OnMap("Salmon");

            // Each level needs Scale x Scale / 5 (scale 0.2 to 1) and grows the scale by 0.033.
            player.Experience += 0.1f;
            Assert.Equal(5, player.Level);
            Assert.Equal(0.2f + 4 * 0.033f, player.Scale, 4);
            Assert.Equal(0.1f - (0.2f + 0.233f + 0.266f + 0.299f) * 0.5f / 5f, player.Experience, 4);
            Assert.Contains(Object.FindObjectsOfType<BonusLabel>(), l => l.Text == "Level UP!");

            player.Experience += 10f;
            Assert.Equal(10, player.Level);
            Gameplay.Instance[Gameplay.I.MaxLevel] = 11;
            player.Experience += 0f;
            Assert.Equal(11, player.Level);

            player.Level = 9;
            Assert.Equal(0.2f + 8 * 0.033f, player.Scale, 3);
            Assert.Contains(Object.FindObjectsOfType<BonusLabel>(), l => l.Text == "Level DOWN!");
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void DefenceFollowsSkinMouthAndWhereTheBiteLands()
        {
            Maps.Map("River map");
            Engine.Step();
            LivingEntity trout = Npc("Trout", 1f), shark = Npc("Shark", 1f), crab = Npc("RedCrab", 1f), placoderm = Npc("Placoderm", 1f);
            float[,] table = { { 1.3f, 0.85f, 0.85f }, { 0.85f, 0.85f, 0.85f }, { 0.4f, 2.3f, 0.4f } };
            foreach (ActiveThing.SkinType skin in System.Enum.GetValues(typeof(ActiveThing.SkinType)))
                foreach (ActiveThing.MouthType mouth in System.Enum.GetValues(typeof(ActiveThing.MouthType)))
                    Assert.Equal(table[(int)skin, (int)mouth], LivingEntity.CalculateDefence(skin, mouth, null, trout, Vector3.forward), 4);

            // Sharks take 1.3 times more; teeth hurt a crab most from below and a placoderm from
            // behind (up to 3 times), least from above or the front.
            Assert.Equal(1.3f * 1.3f, LivingEntity.CalculateDefence(ActiveThing.SkinType.Leather, ActiveThing.MouthType.Teeth, null, shark, Vector3.forward), 4);
            Assert.Equal(3f * 0.4f, LivingEntity.CalculateDefence(ActiveThing.SkinType.Plate, ActiveThing.MouthType.Teeth, null, crab, crab.transform.up), 4);
            Assert.Equal(0.4f * 0.4f, LivingEntity.CalculateDefence(ActiveThing.SkinType.Plate, ActiveThing.MouthType.Teeth, null, crab, -crab.transform.up), 4);
            Assert.Equal(2.3f, LivingEntity.CalculateDefence(ActiveThing.SkinType.Plate, ActiveThing.MouthType.Beak, null, crab, crab.transform.up), 4);
            Assert.Equal(3f * 0.85f, LivingEntity.CalculateDefence(ActiveThing.SkinType.Scale, ActiveThing.MouthType.Teeth, null, placoderm, placoderm.Forward), 4);
            Assert.Equal(120f * 120f / (190f * 190f) * 0.85f, LivingEntity.CalculateDefence(ActiveThing.SkinType.Scale, ActiveThing.MouthType.Teeth, null, placoderm, -placoderm.Forward), 4);

            // A bite does the scale's damage, 0.011 + 0.033 x scale cubed, times the stat and the defence.
            float health = trout.Health;
            shark.AttemptToBite(trout, Vector3.zero);
            Assert.Equal((0.011f + 0.033f) * shark.DamageStat * 1.3f, health - trout.Health, 5);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void SurvivalHungerDrainsTheStomachStarvingHurtsEatingFillsItAndOnlyAFullOneHeals()
        {
            PlayerPrefs.SetInt("GameMode", (int)Gameplay.Mode.Survival);
            float speed = GameConfig.Instance.HungerSpeed, damage = GameConfig.Instance.HungerDamage;
            try
            {
                GameConfig.Instance.HungerSpeed = 0.01f;
                LivingEntity player = Play.OnMap("Salmon", grown: true);
                // In Survival the player's levels need (0.1 + Scale) x Scale x MinSize (at least 1) / 8.
                Assert.Equal(0.3f * 0.5f / 8f, player.GetRequiredExp(), 5);

                // Below level 11: a second takes 1 / (240 x HungerSpeed) / 5 / 5 of the stomach.
                float stomach = player.Stomach;
                Engine.Run(60);
                Assert.Equal(1f / 2.4f / 25f, stomach - player.Stomach, 3);
                GameConfig.Instance.HungerSpeed = 1f;
                GameConfig.Instance.HungerDamage = 0.25f;

                // An empty stomach costs HungerDamage of the health and refills by 0.01.
                player.Stomach = 0.005f;
                Engine.Step();
                Assert.Equal(0.75f * player.MaxHealth, player.Health, 4);
                Assert.InRange(player.Stomach, 0.0149f, 0.015f);
                // Past the heal delay, a stomach not over half full heals nothing.
                Engine.Run(150);
                Assert.Equal(0.75f * player.MaxHealth, player.Health, 4);

                // Eating fills the stomach by twice the experience over the required.
                Food meat = Object.Instantiate(Resources.Load<GameObject>("Food/Meat/Meat1"), player._eater.transform.position + player.transform.forward * 0.1f, Quaternion.identity).GetComponent<Food>();
                meat.CanBeSuckedInSurvival = true;
                stomach = player.Stomach;
                Input.SetKey(KeyCode.Mouse1, true);
                Assert.True(Engine.RunUntil(() => !meat.CanBeEaten, 200));
                Input.SetKey(KeyCode.Mouse1, false);
                Assert.Equal(stomach + 0.005f * 2f / (0.3f * 0.5f / 8f), player.Stomach, 2);
                // Now it heals, spending 0.001 of the stomach a frame.
                float health = player.Health;
                stomach = player.Stomach;
                Engine.Run(10);
                Assert.True(player.Health > health);
                Assert.Equal(stomach - 0.01f, player.Stomach, 3);
                Assert.Empty(Engine.Errors);
            }
            finally
            {
                GameConfig.Instance.HungerSpeed = speed;
                GameConfig.Instance.HungerDamage = damage;
            }
        }

        [Fact]
        public void InSurvivalThePlayersEggHatchesIntoItsBabyThatFollowsOrStaysAndGrowsUp()
        {
            PlayerPrefs.SetInt("GameMode", (int)Gameplay.Mode.Survival);
            LivingEntity salmon = Maps.Creatures.First(c => c.name == "Salmon");
            float delay = GameConfig.Instance.HatchDelay;
            try
            {
                GameConfig.Instance.HatchDelay = 0.1f;
                LivingEntity player = Play.OnMap("Salmon", grown: true);
                // As mating leaves a player with its eggs.
                player.EggsInside = 1;
                player.MateCoolDown = 600000f;
                Engine.Step();
                Assert.Equal("Press Q to lay an egg (1 left)", MyQuest.Instance.Label.text);
                Assert.True(Engine.RunUntil(() => MyQuest.Instance._layEggsDelay < 1f, 90));
                Input.SetKey(KeyCode.Q, true);
                Engine.Step();
                Input.SetKey(KeyCode.Q, false);
                Engine.Step();
                EggSphere egg = Assert.Single(Object.FindObjectsOfType<EggSphere>());
                Baby baby = (Baby)egg.ToHatch;
                Assert.True(egg.IsPlayersEgg && baby.IsPlayersBaby == player && player.EggsInside == 0);
                Assert.Equal("1", MyEnergy.Instance.EggsLabel.text);
                Assert.Same(player, player.Group.Leader);

                Assert.True(Engine.RunUntil(() => baby.gameObject.activeSelf, 1500));
                Engine.Step();
                Assert.Equal(0, MyEnergy.Instance.Eggs);
                Assert.Equal(1, MyEnergy.Instance.Babies);
                Assert.Equal("Press Q: babies stay here", MyQuest.Instance.Label.text);
                Input.SetKey(KeyCode.Q, true);
                Engine.Step();
                Input.SetKey(KeyCode.Q, false);
                Assert.True(baby.StayAtHome && player.StayAtHome);

                // At its adult level the baby becomes a salmon, and pays the survival currency.
                float amount = PlayerCurrency.SurvivalAmount;
                Vector3 at = baby.transform.position;
                baby.Level = baby.AdultLevel;
                Engine.Step();
                Assert.True(baby == null);
                Assert.Contains(Object.FindObjectsOfType<Salmon>(), s => s != player && Vector3.Distance(s.transform.position, at) < 0.1f);
                Assert.Equal(0, MyEnergy.Instance.Babies);
                Assert.Equal(amount + 1f, PlayerCurrency.SurvivalAmount);
                Assert.Empty(Engine.Errors);
            }
            finally
            {
                GameConfig.Instance.HatchDelay = delay;
            }
        }

        [Fact]
        public void AfterASurvivalGameFishSwimAtTheOtherModesSpeed()
        {
            // A second of swimming forward, in Survival and then in a game of another mode.
            Func<LivingEntity, float> swim = player =>
            {
                Input.SetKey(KeyCode.W, true);
                Engine.Run(60);
                Input.SetKey(KeyCode.W, false);
                return player.GetComponent<Rigidbody>().velocity.magnitude;
            };
            PlayerPrefs.SetInt("GameMode", (int)Gameplay.Mode.Survival);
            float survival = swim(Play.OnMap("Salmon", grown: true));
            Restart();
            Gameplay.Instance.GameMode = Gameplay.Mode.Deathmatch;
            float deathmatch = swim(Play.OnMap("Salmon"));
            // 0.0043 against Survival's 0.003.
            Assert.InRange(deathmatch / survival, 1.3f, 1.6f);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void InSurvivalThePlayerStartsAsItsEggOrLiveBornBabyAndGrowsUp()
        {
            PlayerPrefs.SetInt("GameMode", (int)Gameplay.Mode.Survival);
            Maps.Map("River map");
            Engine.Step();

            // An egg-laying salmon: the player is its egg; held Space cracks it and the player plays
            // the baby, which keeps the controller when it grows into a salmon.
            Play.Pick("Salmon");
            EggSphere egg = PlayerController.Instance.CurrentEgg;
            Assert.True(egg != null && egg.IsPlayer);
            Baby baby = (Baby)egg.ToHatch;
            Input.SetKey(KeyCode.Space, true);
            Assert.True(Engine.RunUntil(() => PlayerController.Instance != null && PlayerController.Instance.CurrentLivingEntity == baby, 600));
            Input.SetKey(KeyCode.Space, false);
            Engine.Step();
            Assert.True(baby.IsMyPlayer);
            baby.Level = baby.AdultLevel;
            Engine.Step();
            Assert.IsType<Salmon>(PlayerController.Instance.CurrentLivingEntity);

            // A live-bearing shark: the player plays its baby at once.
            Input.SetKey(KeyCode.Tab, true);
            Engine.Step();
            Input.SetKey(KeyCode.Tab, false);
            Baby shark = Assert.IsAssignableFrom<Baby>(Play.Pick("Shark"));
            Assert.IsType<Shark>(shark.AdultFish);
            Assert.Empty(Engine.Errors);
        }

        /// <summary>An NPC of the named species at the scale, beside the map's first spawn.</summary>
        private static LivingEntity Npc(string name, float scale)
        {
            LivingEntity npc = NpcGenerator.SpawnFinal(Maps.Creatures.First(c => c.name == name), Map.Instance.NpcSpawns[0].transform.position, false, scale);
            Engine.Step();
            return npc;
        }

        /// <summary>
        /// The NPC, moved so the target is in its mouth, opens and closes its jaws as its AI casts
        /// them, until the bite lands.
        /// </summary>
        private static void Bite(LivingEntity npc, LivingEntity target)
        {
            Engine.RunUntil(() => npc.Action == null || !npc.Action.gameObject.activeSelf, 60);
            npc.transform.position += target.transform.position - npc._eater.transform.position;
            float health = target.Health;
            npc.Cast(npc.DamageAction, true);
            Engine.Run(30);
            npc.Cast(npc.DamageAction, false);
            Engine.RunUntil(() => target.Health < health, 30);
        }
    }
}
