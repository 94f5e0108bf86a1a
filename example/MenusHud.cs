/*
 * Builds the UI camera prefab as a tree of placeholder objects: a camera with an audio listener,
 * one child per HUD widget, the bonus popup examples, chat, the scoreboard and the in-game menu
 * with its creature select. Each part is a new child object carrying the component the scripts
 * look for. References that Setup.Fill cannot infer, such as nested containers and example rows,
 * are wired by hand. Those fields are set before Fill runs because Fill leaves any field that
 * already holds an object alone.
 */
using System;
using Assets.Code.GameLogic.UI;
using Assets.Code.GameLogic.UI.BONUS;
using Assets.Code.GameLogic.UI.Dialogues;
using Assets.Code.GameLogic.UI.Dialogues.Chat;
using Assets.Code.GameLogic.UI.Extensions;
using Assets.Code.GameLogic.UI.Server;
using Assets.Code.UI;
using Assets.Code.UI.Extensions;
using Code.Core.Client.UI.Scripts;
using UnityEngine;

namespace Example
{
    public static partial class Menus
    {
        /// <summary>
        /// The "#UICamera" prefab (made by UICamera.Create in the map's Awake, kept across scenes):
        /// the UI camera with the in-game HUD, the in-game menu, chat and scoreboard under it.
        /// </summary>
        public static GameObject UICameraPrefab()
        {
            UICamera ui = new GameObject("#UICamera").AddComponent<UICamera>();
            ui.gameObject.AddComponent<Camera>();
            ui.gameObject.AddComponent<AudioListener>();
            // Each widget gets its own child object, named after its type.
            foreach (Type widget in new[] { typeof(MyActive), typeof(MyPassive), typeof(MyUltimate), typeof(MyEnergy), typeof(MyExperience), typeof(MyFishState), typeof(MyQuest), typeof(MySpectator), typeof(ComunicationInterface), typeof(Target), typeof(RadarScript) })
            {
                GameObject part = new GameObject(widget.Name);
                // Passing false keeps the child at its local default placement instead of
                // preserving a world position.
                part.transform.SetParent(ui.transform, false);
                FillWith(part.AddComponent(widget), typeof(Icon));
            }
            Setup.Part<FPSLabel>(ui, "FPSLabel").gameObject.AddComponent<tk2dTextMesh>();
            Setup.Part<Transform>(Setup.Part<RotationTarget>(ui, "RotationTarget"), "Arrow");

            // Awake hides the button; it shows once this game hosts.
            Click<MiscButton>(ui, "ServerSettingsButton", "ShowServerSettings").gameObject.AddComponent<ServerSettingsButton>();

            PlayerCurrency currency = Part<PlayerCurrency>(ui, "PlayerCurrency");
            foreach (string example in new[] { "Plus", "Minus" })
                ((tk2dTextMesh)Field(currency, example).GetValue(currency)).gameObject.SetActive(false);

            // The examples that BonusROOT copies for each popup.
            BonusROOT bonus = FillWith(Setup.Part<BonusROOT>(ui, "BonusROOT"), typeof(BonusLabel), typeof(BonusScreenEffect));
            // The object of each example has either a BonusScreenEffect or a BonusLabel, and is
            // handled by whichever one it has.
            foreach (Transform example in bonus.transform)
            {
                BonusScreenEffect effect = example.GetComponent<BonusScreenEffect>();
                if (effect != null)
                    effect.sprite = effect.GetComponent<tk2dSlicedSprite>();
                else
                    Setup.Fill(example.GetComponent<BonusLabel>());
                // Every example is hidden whether or not it is an effect.
                example.gameObject.SetActive(false);
            }

            ChatInterfaces chat = Setup.Part<ChatInterfaces>(ui, "ChatInterfaces");
            chat.container = Setup.Part<Transform>(chat, "container");
            chat.Example = Setup.Part<tk2dTextMesh>(chat.container, "Example");
            // Fill runs after container and Example are set, so those two keep their nested places
            // and only the remaining empty fields get children directly under chat.
            Setup.Fill(chat);

            MultiplayerTable table = Setup.Part<MultiplayerTable>(ui, "MultiplayerTable");
            table.container = Setup.Part<Transform>(table, "container");
            table.Example = Part<MultiplayerTableUnit>(table.container, "Example");
            // The row's highlight shows only on the player's own row.
            table.Example.sprite.gameObject.SetActive(false);

            PlaytimeMenu playtime = Part<PlaytimeMenu>(ui, "PlaytimeMenu");
            Transform menu = playtime.Menu.transform;
            Click<ResumeButton>(menu, "Resume", "Resume");
            Click<SpectateButton>(menu, "Spectate", "CLick");
            Click<BackToMenu>(menu, "Back to menu", "Click");
            Click<MiscButton>(menu, "Main menu", "OpenMainMenu");
            Click<MiscButton>(menu, "Exit", "ExitToDesktop");
            CreatureSelect(menu);
            return ui.gameObject;
        }

        /// <summary>
        /// The in-game creature select: a click on the filter lists the creatures (copies of its
        /// example button under the slider), Play spawns the selected one.
        /// </summary>
        private static void CreatureSelect(Transform menu)
        {
            FishSelectFilterButton filter = Setup.Part<FishSelectFilterButton>(menu, "Creatures");
            // The drag and turn speed rows are hidden for creatures other than fish.
            filter.DRAG = Setup.Part<tk2dTextMesh>(Setup.Part<Transform>(filter, "Drag row"), "DRAG");
            filter.TURN_SPEED = Setup.Part<tk2dTextMesh>(Setup.Part<Transform>(filter, "Turn speed row"), "TURN_SPEED");
            Click<FishSelectFilterButton>(filter, null, "OnClick");
            FillWith(filter, typeof(Questionmark), typeof(Icon), typeof(AllowedToSpawnToggleButton));
            // Passing true includes inactive children, so marks under hidden objects also get a
            // clickable item.
            foreach (Questionmark mark in filter.GetComponentsInChildren<Questionmark>(true))
                mark.gameObject.AddComponent<tk2dUIItem>();
            foreach (AllowedToSpawnToggleButton toggle in filter.GetComponentsInChildren<AllowedToSpawnToggleButton>(true))
            {
                // ChangeSprite draws on this tk2dSprite, and Awake hooks presses through the
                // tk2dUIItem, so the toggle needs both.
                toggle.gameObject.AddComponent<tk2dSprite>();
                toggle.gameObject.AddComponent<tk2dUIItem>();
                // Only the child named AllowBotSpawn edits the bot rule; every other toggle edits
                // AllowPlayerSpawn.
                toggle.Bots = toggle.name == "AllowBotSpawn";
            }
            tk2dUIItem play = filter.PlayButton.gameObject.AddComponent<tk2dUIItem>();
            // A click on Play sends the SPAWN message to the filter's own object.
            play.sendMessageTarget = filter.gameObject;
            play.SendMessageOnClickMethodName = "SPAWN";

            FishSelectButton example = Click<FishSelectButton>(filter.parentSlider, "Example");
            example.Filter = filter;
            // The example button is hidden and stored in the filter's exampleButton field by name.
            example.gameObject.SetActive(false);
            Field(filter, "exampleButton").SetValue(filter, example);
        }
    }
}
