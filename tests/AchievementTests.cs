/*
 * Drives the game through the host engine: each test loads "Alpha map", spawns a player creature
 * with a PlayerController, advances frames with Engine.Step, Run and RunUntil, and simulates key
 * presses and tk2d clicks. Assertions then check the objects found in the scene, the Steam stats
 * and the game's statics. Private fields such as labels, sprites and button lists are read by
 * reflection through Menus.Field. Static state shared across tests is reset in the constructor and
 * Dispose, or in each test's finally block: the currency amounts, the selected creature,
 * LoadingScreen.SceneName, creature costs, spawn type and difficulty.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Code;
using Assets.Code.GameLogic;
using Assets.Code.GameLogic.Things.SpecialFishes;
using Assets.Code.GameLogic.UI.BONUS;
using Assets.Code.GameLogic.UI.Dialogues;
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.Maps;
using Assets.Code.UI;
using Assets.Code.UI.Extensions;
using Assets.Code.UI.Settings;
using Example;
using Steamworks;
using UnityEngine;
using Xunit;
using Achievement = SteamStatsAndAchievements.Achievement;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>Achievements, currency and the bonus popups, on a map of the example's set-up.</summary>
    public class AchievementTests : World
    {
        /// <summary>
        /// The currency statics outlive a test instance, so they are cleared before each test
        /// starts.
        /// </summary>
        public AchievementTests()
        {
            FreshCurrency();
        }

        /// <summary>
        /// The currency is cleared again after the world is torn down, so amounts earned in one
        /// test never reach the next.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            FreshCurrency();
        }

        [Fact]
        public void DefeatingTheGreatWhiteUnlocksItsAchievementAndTheCreatureThatRequiresIt()
        {
            // Steam's held achievements are cleared, so the unlock below is a first one. A null
            // selection lets the test tell whether Play picked a creature.
            SteamUserStats.ResetForTests();
            FishSelectButton.CurrentlySelectedLivingEntity = null;
            LoadingScreen.SceneName = "Alpha map";
            Maps.Map("Alpha map");
            LivingEntity player = Player("Tuna");

            // The creature shown first in the creature select requires the achievement (as a
            // creature prefab would carry it).
            FishSelectFilterButton select = OpenCreatureSelect();
            LivingEntity locked = ShownCreature(select);
            // The requirement is added to the creature asset itself (an entry of Maps.Creatures),
            // so the finally block must destroy it with allowDestroyingAssets true, or later tests
            // would find the creature locked.
            RequiresAchievement requires = Engine.BuildAsset(() => locked.gameObject.AddComponent<RequiresAchievement>());
            requires.Achievement = Achievement.ACH_KING_OF_THE_OCEAN;
            List<string> log = new List<string>();
            // Every logged line is collected to look for the unlock message. The handler is
            // static, so the finally block removes it.
            System.Action<LogType, string> logged = (type, line) => log.Add(line);
            Debug.Logged += logged;
            try
            {
                // The select is reopened after adding the requirement, so it reads the creature's
                // locked state afresh.
                select = OpenCreatureSelect();
                Assert.True(select.LockedAnchor.activeSelf);
                Assert.Equal("Requires achievement:\nKing of the Ocean: Defeat the Great white shark!", select.LockedText.text);
                Assert.Equal("locked", select.CurrencySprite.CurrentSprite.name);
                Assert.True(select.parentSlider.GetComponentsInChildren<FishSelectButton>().Single(b => b.ThisLivingEntity == locked).LockedSprite.gameObject.activeSelf);
                // A locked creature cannot be played: the click leaves the selection null.
                select.PlayButton.GetComponent<tk2dUIItem>().SimulateClick();
                Assert.Null(FishSelectButton.CurrentlySelectedLivingEntity);

                // Back in play, the player defeats the Great white.
                Press(Controls.Setting.Menu);
                // The boss is spawned 3 units ahead of the player and given one frame to start
                // before it is hit.
                LivingEntity boss = NpcGenerator.SpawnFinal(Maps.Creatures.First(c => c is GreatWhiteBoss), player.transform.position + Vector3.forward * 3f, false, 1f);
                Engine.Step();
                // Twice its health kills it in one hit, and the damage is credited to the player.
                boss.TakeDamage(boss.Health * 2f, player, LivingEntity.DamageType.Normal);
                Engine.Run(2);

                Assert.True(SteamStatsAndAchievements.IsAchieved(Achievement.ACH_KING_OF_THE_OCEAN));
                // The unlock is checked both in the game's record and in the Steam user stats.
                Assert.True(SteamUserStats.GetAchievement("ACH_KING_OF_THE_OCEAN", out bool held) && held);
                Assert.Contains("Achievement 'ACH_KING_OF_THE_OCEAN' unlocked!", log);
                ArchievementDialogue dialogue = Assert.Single(Object.FindObjectsOfType<ArchievementDialogue>());
                Assert.Equal(SteamStatsAndAchievements.GetName(Achievement.ACH_KING_OF_THE_OCEAN), dialogue.label.text);
                Assert.Equal(SteamStatsAndAchievements.GetDescription(Achievement.ACH_KING_OF_THE_OCEAN), Text(dialogue, "description"));
                Assert.Equal("king_of_the_ocean", SteamStatsAndAchievements.GetIcon(Achievement.ACH_KING_OF_THE_OCEAN));
                // The dialogue's sprite field is private, so it is read by reflection.
                Assert.Equal("king_of_the_ocean", ((tk2dSprite)Menus.Field(dialogue, "sprite").GetValue(dialogue)).CurrentSprite.name);

                // Now the creature is unlocked and can be played.
                select = OpenCreatureSelect();
                Assert.False(select.LockedAnchor.activeSelf);
                select.PlayButton.GetComponent<tk2dUIItem>().SimulateClick();
                Assert.Same(locked, FishSelectButton.CurrentlySelectedLivingEntity);
                Assert.Empty(Engine.Errors);
            }
            finally
            {
                Debug.Logged -= logged;
                Object.DestroyImmediate(requires, true);
                LoadingScreen.SceneName = "MainMenu";
                FishSelectButton.CurrentlySelectedLivingEntity = null;
            }
        }

        [Fact]
        public void AchievementsLoadFromSteamAndUnlockOnlyOnce()
        {
            // SetAchievement then StoreStats stands in for an achievement held from an earlier
            // session.
            SteamUserStats.ResetForTests();
            // Held from an earlier session.
            SteamUserStats.SetAchievement("ACH_KING_OF_THE_OCEAN");
            SteamUserStats.StoreStats();
            LoadingScreen.SceneName = "Alpha map";
            Gameplay.Instance.GameMode = Gameplay.Mode.Crab_madness;
            Maps.Map("Alpha map");
            try
            {
                // The first question makes the manager; Steam answers it in the next frames.
                Assert.False(SteamStatsAndAchievements.IsAchieved(Achievement.ACH_KING_OF_THE_OCEAN));
                // Three frames give Steam time to answer the manager's request.
                Engine.Run(3);
                Assert.True(SteamStatsAndAchievements.IsAchieved(Achievement.ACH_KING_OF_THE_OCEAN));

                // A held achievement is not unlocked or shown again.
                LivingEntity boss = NpcGenerator.SpawnFinal(Maps.Creatures.First(c => c is GreatWhiteBoss), new Vector3(50f, -10f, 50f), false, 1f);
                Engine.Step();
                // The boss damages itself here, so the player takes no part in this kill.
                boss.TakeDamage(boss.Health * 2f, boss, LivingEntity.DamageType.Normal);
                Engine.Run(2);
                Assert.Empty(Object.FindObjectsOfType<ArchievementDialogue>());

                // In crab madness the player's red crab reaching level 5 unlocks "Giant crab" once,
                // however many frames it stays there; level 10 is still to come.
                LivingEntity crab = Player("RedCrab");
                // Level 5 is held for 30 frames; the single dialogue asserted below shows the
                // unlock happened only once.
                crab.Level = 5;
                Engine.Run(30);
                Assert.True(SteamStatsAndAchievements.IsAchieved(Achievement.ACH_CRAB_LV5));
                Assert.False(SteamStatsAndAchievements.IsAchieved(Achievement.ACH_CRAB_LV10));
                Assert.Equal("Giant crab", Assert.Single(Object.FindObjectsOfType<ArchievementDialogue>()).label.text);

                // Space closes the dialogue; it is gone a second later.
                Input.SetKey(KeyCode.Space, true);
                // At 60 frames a second, which the frame counts in these tests fit, 65 frames is
                // just over the one second given.
                Engine.Run(65);
                Assert.Empty(Object.FindObjectsOfType<ArchievementDialogue>());
                Assert.Empty(Engine.Errors);
            }
            finally
            {
                LoadingScreen.SceneName = "MainMenu";
            }
        }

        [Fact]
        public void EatingEarnsCurrencyThatShowsWithAPopupAndBuysACreature()
        {
            FishSelectButton.CurrentlySelectedLivingEntity = null;
            Maps.Map("Alpha map");
            LivingEntity player = Player("Tuna");
            // Every creature costs 1.
            int[] costs = Maps.Creatures.Select(c => c.Cost).ToArray();
            Maps.Creatures.ForEach(c => c.Cost = 1);
            try
            {
                // Too poor: the price shows red and Play does nothing.
                FishSelectFilterButton select = OpenCreatureSelect();
                // The amount is still 0, below the price of 1, so the price shows red.
                Assert.Equal("1", select.Price.text);
                Assert.Equal(Color.red, select.Price.color);
                select.PlayButton.GetComponent<tk2dUIItem>().SimulateClick();
                Assert.Null(FishSelectButton.CurrentlySelectedLivingEntity);

                // Back in play, the player eats three pieces of meat (0.45 each).
                Press(Controls.Setting.Menu);
                for (int i = 1; i <= 3; i++)
                {
                    // With (i - 2), the three pieces lie 1.5 ahead of the eater at sideways
                    // offsets of -0.3, 0 and +0.3.
                    GameObject meat = (GameObject)Object.Instantiate(Resources.Load("Food/Meat/Meat1"), player._eater.transform.position + player.transform.forward * 1.5f + player.transform.right * 0.3f * (i - 2), Quaternion.identity);
                    meat.GetComponent<ActiveThing>().Scale = 0.2f;
                }
                // The Action0 key is held until the amount passes 1, for at most 300 frames.
                Input.SetKey((KeyCode)Controls.Instance.Get(Controls.Setting.Action0), true);
                Assert.True(Engine.RunUntil(() => PlayerCurrency.Amount > 1f, 300));
                Input.SetKey((KeyCode)Controls.Instance.Get(Controls.Setting.Action0), false);
                // Two pieces give 0.9, so RunUntil stops only after the third: 3 × 0.45 = 1.35,
                // checked to 3 decimals.
                Assert.Equal(1.35f, PlayerCurrency.Amount, 3);

                // The label shows the whole units; the "+1" rises and shrinks away in 0.75 s.
                PlayerCurrency currency = PlayerCurrency.Instance;
                // 1.35 shows as "1", its whole units.
                Assert.Equal("1", Text(currency, "label"));
                tk2dTextMesh popup = Assert.Single(currency.GetComponentsInChildren<tk2dTextMesh>(), t => t.name == "Plus(Clone)");
                Assert.Equal("+1", popup.text);
                Vector3 start = popup.transform.localPosition;
                Engine.Run(20);
                // After 20 frames the popup has risen and shrunk; after 60 it has been destroyed.
                Assert.True(popup.transform.localPosition.y > start.y && popup.transform.localScale.x < 1f);
                Engine.Run(40);
                // A destroyed Unity object compares equal to null.
                Assert.True(popup == null);

                // Rich enough now: the price shows green and Play takes the creature.
                select = OpenCreatureSelect();
                // 1.35 is at least the price of 1, so the price now shows green.
                Assert.Equal(Color.green, select.Price.color);
                select.PlayButton.GetComponent<tk2dUIItem>().SimulateClick();
                Assert.Same(ShownCreature(select), FishSelectButton.CurrentlySelectedLivingEntity);
                Assert.Empty(Engine.Errors);
            }
            finally
            {
                // The costs are restored by index, which relies on Maps.Creatures keeping its
                // order.
                for (int i = 0; i < costs.Length; i++)
                    Maps.Creatures[i].Cost = costs[i];
                FishSelectButton.CurrentlySelectedLivingEntity = null;
            }
        }

        [Fact]
        public void SurvivalScoreIsClampedOnLoadEarnedSavedAndReadBack()
        {
            // A stored score outside 0..9999999 is clamped on load, and not written back.
            PlayerPrefs.SetFloat("_survivalPoints", -5f);
            PlayerPrefs.Save();
            NewStart();
            Assert.Equal(0f, PlayerCurrency.SurvivalAmount);
            Assert.Equal(-5f, PlayerPrefs.GetFloat("_survivalPoints"));
            // 2e7 is above the ceiling, so it loads as 9999999.
            PlayerPrefs.SetFloat("_survivalPoints", 2e7f);
            PlayerPrefs.Save();
            NewStart();
            Assert.Equal(9999999f, PlayerCurrency.SurvivalAmount);

            PlayerPrefs.SetFloat("_survivalPoints", 10.7f);
            PlayerPrefs.Save();
            NewStart();
            LivingEntity tuna = Maps.Creatures.First(c => c.name == "Tuna");
            // Live birth makes the spawn a Baby, which the cast below needs. The finally block
            // sets the spawn type back to Egg.
            tuna.SpawnType = LivingEntity.SurvivalSpawnType.LiveBirth;
            // The difficulty is kept so that the finally block can restore it.
            float difficulty = AutoSerializedAsset<GameConfig>.Asset.SurvivalDifficulty;
            try
            {
                Gameplay.Instance.GameMode = Gameplay.Mode.Survival;
                Maps.Map("Alpha map");
                Engine.Step();
                // The label shows 10, the whole part of the stored 10.7.
                Assert.Equal("10", Text(PlayerCurrency.Instance, "label"));
                Assert.Equal("currency2", PlayerCurrency.Instance.sprite.CurrentSprite.name);

                // The player is a baby tuna; grown up it earns 1 + half its survival cost.
                Baby baby = (Baby)NpcGenerator.Instance.Spawn(tuna, new Vector3(50f, -10f, 50f), false);
                baby.gameObject.AddComponent<PlayerController>();
                Engine.Step();
                // Raising the level to AdultLevel grows the baby up: the score goes from 10.7 to
                // 11.7 and the label to "11".
                baby.Level = baby.AdultLevel;
                Engine.Step();
                Assert.Equal(11.7f, PlayerCurrency.SurvivalAmount, 3);
                Assert.Equal("11", Text(PlayerCurrency.Instance, "label"));
                Assert.Contains(PlayerCurrency.Instance.GetComponentsInChildren<tk2dTextMesh>(), t => t.name == "Plus(Clone)" && t.text == "+1");
                // After growing, the player controls an adult Tuna, no longer the Baby.
                Assert.IsType<Tuna>(PlayerController.Instance.CurrentLivingEntity);
                Assert.Empty(Engine.Errors);
            }
            finally
            {
                tuna.SpawnType = LivingEntity.SurvivalSpawnType.Egg;
                AutoSerializedAsset<GameConfig>.Asset.SurvivalDifficulty = difficulty;
            }

            // Saved at once: the next start reads it back.
            NewStart();
            Assert.Equal(11.7f, PlayerCurrency.SurvivalAmount, 3);
        }

        [Fact]
        public void BonusLabelsAndFlashesMoveFadeAndRemoveThemselves()
        {
            Maps.Map("Alpha map");
            Engine.Step();
            // The marker's first child stays hidden until a player exists.
            RotationTarget marker = Object.FindObjectOfType<RotationTarget>();
            Assert.False(marker.transform.GetChild(0).gameObject.activeSelf);
            LivingEntity player = Player("Tuna");
            Assert.True(marker.transform.GetChild(0).gameObject.activeSelf);

            // A shark bites the player, who also gains some experience.
            LivingEntity shark = NpcGenerator.SpawnFinal(Maps.Creatures.First(c => c.name == "Shark"), player.transform.position + new Vector3(2f, 0f, 5f), false, 1f);
            Engine.Step();
            // A bite of 0.1 is expected to show as "-10", and 0.00125 experience as "+2 xp.".
            player.TakeDamage(0.1f, shark, LivingEntity.DamageType.Normal);
            player.Experience += 0.00125f;
            BonusScreenEffect flash = Assert.Single(Object.FindObjectsOfType<BonusScreenEffect>());
            BonusLabel bite = Assert.Single(Object.FindObjectsOfType<BonusLabel>(), l => l.Text == "-10");
            BonusLabel xp = Assert.Single(Object.FindObjectsOfType<BonusLabel>(), l => l.Text == "+2 xp.");
            Vector3 biteStart = bite.transform.position;
            // The label must start away from the origin, or its move toward the origin could not
            // be measured.
            Assert.NotEqual(Vector3.zero, biteStart);

            // The flash covers the screen and fades; the bite's label flies to its target (the
            // origin) and shrinks, both within 0.75 s.
            Engine.Run(20);
            Assert.Equal(new Vector2(Screen.width, Screen.height), flash.sprite.dimensions);
            // An alpha strictly between 0 and 1 shows the flash is mid-fade, neither at its start
            // nor gone.
            Assert.InRange(flash.sprite.color.a, 0.01f, 0.99f);
            Assert.True(bite.transform.position.magnitude < biteStart.magnitude && bite.transform.localScale.x < 1f);
            // After 55 frames in all (past 0.75 s), the flash and the bite label are both
            // destroyed.
            Engine.Run(35);
            Assert.True(flash == null && bite == null);

            // The experience label takes 0.75 + 0.5 s to reach the experience bar.
            Assert.True(xp != null);
            Engine.Run(30);
            Assert.True(xp == null);
            Assert.Empty(Engine.Errors);
        }

        /// <summary>The player's creature of the species, spawned on the map (its PlayerController closes the menu).</summary>
        private static LivingEntity Player(string species)
        {
            // The spawn point is fixed, and a step lets the new PlayerController start before the
            // creature is used.
            LivingEntity creature = NpcGenerator.SpawnFinal(Maps.Creatures.First(c => c.name == species), new Vector3(50f, -10f, 50f), false, 1f);
            creature.gameObject.AddComponent<PlayerController>();
            Engine.Step();
            return creature;
        }

        /// <summary>The player presses and releases the key of the setting.</summary>
        private static void Press(Controls.Setting setting)
        {
            // A frame runs with the key down, and another with it up, so the game sees both the
            // press and the release.
            Input.SetKey((KeyCode)Controls.Instance.Get(setting), true);
            Engine.Step();
            Input.SetKey((KeyCode)Controls.Instance.Get(setting), false);
            Engine.Step();
        }

        /// <summary>Opens the in-game menu if it is closed and clicks the creature select, which lists the creatures.</summary>
        private static FishSelectFilterButton OpenCreatureSelect()
        {
            if (PlaytimeMenu.STATE)
                Press(Controls.Setting.Menu);
            FishSelectFilterButton select = Object.FindObjectOfType<FishSelectFilterButton>();
            // The click must be accepted, which needs the item active and enabled; the next step
            // lets the list build.
            Assert.True(select.GetComponent<tk2dUIItem>().SimulateClick());
            Engine.Step();
            return select;
        }

        private static LivingEntity ShownCreature(FishSelectFilterButton select)
        {
            // The private Buttons list is indexed by Selected to get the creature the select is
            // showing.
            return ((List<FishSelectButton>)Menus.Field(select, "Buttons").GetValue(select))[select.Selected].ThisLivingEntity;
        }

        private static string Text(Component owner, string field)
        {
            // The owner's private text mesh field is read by name.
            return ((tk2dTextMesh)Menus.Field(owner, field).GetValue(owner)).text;
        }

        /// <summary>A new start of the program, whose statics start afresh: no session currency, and
        /// the survival score is read again.</summary>
        private void NewStart()
        {
            // Restart runs first, so the currency statics are cleared for the new start.
            Restart();
            FreshCurrency();
        }

        private static void FreshCurrency()
        {
            PlayerCurrency.Amount = 0f;
            // The private static survival score is set to -1 by reflection; after this,
            // SurvivalAmount reads the stored value from PlayerPrefs again.
            typeof(PlayerCurrency).GetField("_survivalAmount", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, -1f);
        }

    }
}
