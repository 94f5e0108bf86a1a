// Stand-in for Cubiquity.TerrainVolumeData (Cubiquity voxel plug-in): keeps the voxels set on it;
// a voxel never set has zero weights.
using System.Collections.Generic;
using UnityEngine;

namespace Cubiquity
{
    public class TerrainVolumeData : Object
    {
        private readonly Dictionary<(int, int, int), MaterialSet> _voxels = new Dictionary<(int, int, int), MaterialSet>();

        public MaterialSet GetVoxel(int x, int y, int z)
        {
            return _voxels.TryGetValue((x, y, z), out MaterialSet voxel) ? voxel : new MaterialSet();
        }

        public void SetVoxel(int x, int y, int z, MaterialSet materialSet)
        {
            _voxels[(x, y, z)] = materialSet;
        }
    }
}
