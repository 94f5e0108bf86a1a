/*
 * Declares a food type with no members of its own, so it acts exactly like its Food base.
 */
using System;
using Assets.Code.Generic;
using Assets.Code.GameLogic.Audio;
using Assets.Code.Libaries;
using Assets.Code.Maps;
using Assets.Code.Things;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.Networking;

namespace Assets.Code.GameLogic.Things.Foods
{
    public class LightFood : Food
    {
    }
}
