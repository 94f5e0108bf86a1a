// Stand-in for Cubiquity.TerrainVolume (Cubiquity voxel plug-in): a component holding its voxel data.
using UnityEngine;

namespace Cubiquity
{
    public class TerrainVolume : MonoBehaviour
    {
        public TerrainVolumeData data { get; set; } = new TerrainVolumeData();
    }
}
