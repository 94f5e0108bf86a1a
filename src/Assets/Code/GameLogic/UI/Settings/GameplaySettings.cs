/*
 * Holds gameplay settings for the Gameplay singleton: difficulty and game mode, saved as ints in
 * PlayerPrefs, plus flag, int and float values reached through the inherited enum indexers.
 * Setting GameMode calls ReloadGameMode, which resets those values to the base defaults and then
 * applies the mode's overrides. The mode therefore decides them after every change. Update also
 * tracks whether a controller is in use and raises OnControllerChange when that flips.
 */
using Assets.Code.Libaries.Generic;
using System;
using UnityEngine;

namespace Assets.Code.GameLogic.UI.Settings
{
    public partial class Gameplay : JsonMonoSingleton<Gameplay, Gameplay.B, Gameplay.S, Gameplay.I, Gameplay.F>
    {
        public enum B
        {
            EnableCurrency,

            EnableReproduction,

            StartFromTiny,

            EnableEggs
        }
        /// <summary>
        /// Values are saved as their ints in PlayerPrefs, so changing a number changes what an
        /// already saved preference loads as.
        /// </summary>
        public enum Difficult
        {
            Easy = 0,

            Normal = 5,

            Hard = 7,

            Harmonic = -1,

            Medium = 6,

            Health = 8
        }
        public enum F
        {
            StartScale
        }
        public enum I
        {
            MaxLevel
        }
        /// <summary>
        /// Modes are stored by their position in PlayerPrefs, so reordering or inserting members
        /// changes which mode a saved value loads as.
        /// </summary>
        public enum Mode
        {
            ALL,

            Deathmatch,

            Deathmatch_Unlimited,

            Golden_rush,

            Crab_madness,

            Halloween,

            Survival,

            Sandbox
        }

        private Difficult _difficulty;
        private Mode _gameMode;

        public bool ControllerOn;

        public event Action<bool> OnControllerChange;

        public Difficult Difficulty
        {
            get { return this._difficulty; }
            set
            {
                this._difficulty = value;
                PlayerPrefs.SetInt("Difficulty", (int)value);
            }
        }
        public Mode GameMode
        {
            get { return this._gameMode; }
            set
            {
                this._gameMode = value;
                this.ReloadGameMode();
                PlayerPrefs.SetInt("GameMode", (int)value);
            }
        }

        protected override void Start()
        {
            base.Start();
            // A missing key reads as 0, which is Easy and Mode.ALL. Assigning through the
            // properties saves the values again and runs ReloadGameMode.
            this.Difficulty = (Difficult)PlayerPrefs.GetInt("Difficulty");
            this.GameMode = (Mode)PlayerPrefs.GetInt("GameMode");
        }

        private void Update()
        {
            if (this.ControllerOn)
            {
                // Space, Return, Escape, Backspace, W, S or any of the three mouse buttons switch
                // controller mode off. These are fixed keys, not the bindings in Controls.
                if ((Input.GetKey(KeyCode.Space) || Input.GetKey(KeyCode.Return) || Input.GetKey(KeyCode.Escape) || Input.GetKey(KeyCode.Backspace)) || (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.S)) || (Input.GetMouseButton(0) || Input.GetMouseButton(1) || Input.GetMouseButton(2)))
                {
                    this.ControllerOn = false;
                    if (this.OnControllerChange != null)
                        this.OnControllerChange(this.ControllerOn);
                }
            }
            else
            {
                // Joystick buttons 0 to 8 switch controller mode on. The event fires only on a
                // change, because each branch runs only in the opposite state.
                for (int i = 0; i < 9; i++)
                {
                    if (Input.GetKey("joystick button " + i))
                    {
                        this.ControllerOn = true;
                        if (this.OnControllerChange != null)
                            this.OnControllerChange(this.ControllerOn);
                        break;
                    }
                }
            }
        }

        protected override void SetDefaults()
        {
            base.SetDefaults();
            this.ReloadGameMode();
            // A MaxLevel of 10 lasts only until the next ReloadGameMode. The GameMode setter calls
            // that method, which sets MaxLevel back to the mode's value.
            this[I.MaxLevel] = 10;
        }

        public void ReloadGameMode()
        {
            // These base values hold for every mode. Deathmatch raises MaxLevel to 10000. Survival
            // sets it to 999999, turns currency off and turns reproduction, tiny start and eggs
            // on. All other modes keep the base values.
            this[I.MaxLevel] = 5000;
            this[B.EnableCurrency] = true;
            this[B.EnableReproduction] = false;
            this[B.StartFromTiny] = false;
            this[B.EnableEggs] = false;
            this[F.StartScale] = 0.3f;
            switch (this.GameMode)
            {
                case Mode.Deathmatch:
                    this[I.MaxLevel] = 10000;
                    break;
                case Mode.Survival:
                    this[I.MaxLevel] = 999999;
                    this[B.EnableCurrency] = false;
                    this[B.EnableReproduction] = true;
                    this[B.StartFromTiny] = true;
                    this[B.EnableEggs] = true;
                    break;
            }
        }
    }
}
