// Stand-in for NeoFurUnityPlugin.NeoFurAsset (NeoFur plug-in): keeps its data; no fur is drawn.
using System;
using UnityEngine;

namespace NeoFurUnityPlugin
{
    public class NeoFurAsset : MonoBehaviour
    {
        public NeoFurAssetData data = new NeoFurAssetData();
    }

    [Serializable]
    public class NeoFurAssetData
    {
        public Camera sceneCamera;
    }
}
