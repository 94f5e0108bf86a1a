// Stand-in for PlayWay.Water.Water (PlayWay Water plug-in): keeps its geometry settings; draws nothing.
using UnityEngine;

namespace PlayWay.Water
{
    public class Water : MonoBehaviour
    {
        public WaterGeometry Geometry { get; } = new WaterGeometry();
    }
}
