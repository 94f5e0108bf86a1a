/*
 * Serialized settings asset with version strings, hatch speed (an Inspector slider from 0 to 1)
 * and delay, hunger speed and damage, survival difficulty and a survival hot spot.
 */
using UnityEngine;

namespace Assets.Code.GameLogic
{
    public class GameConfig : AutoSerializedAsset<GameConfig>
    {
        public string Version = "0.4.2.0";
        public string MinimalMultiPlayerVersion = "0.4.2";

        [Range(0, 1)]
        public float HatchSpeed;

        public float HungerSpeed = 1f;
        public float HungerDamage = 1f;
        public float SurvivalDifficulty;
        public float HatchDelay = 15f;
        public Vector3 SurvivalHotSpot = Vector3.zero;
    }
}
