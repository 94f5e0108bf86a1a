using System;
using Assets.Code.GameLogic.Things.Actions;
using Assets.Code.GameLogic.Things.Foods;
using Assets.Code.Things;
using Assets.Code.Things.SpecialFishes;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    /// <summary>
    ///     Scavanger
    /// </summary>
    public class TigerShark : Shark
    {
    }
}
