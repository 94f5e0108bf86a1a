/*
 * Reads ground material weights at a world point from a Unity Terrain or a Cubiquity TerrainVolume
 * on the same object. Start detects which one is present, with Cubiquity taking precedence when
 * both exist, and caches its data and origin, so it must run before any query. GetSandAmount takes
 * splat layer 4 on Unity terrain and material 0 on Cubiquity.
 */
using UnityEngine;

public class TerrainUtilities : MonoBehaviour {
    public enum TerrainType { unity, cubiquity };
    private TerrainType type;
    private Terrain terrain;
    private TerrainData terrainData;
    private Vector3 terrainPos;
    private Cubiquity.TerrainVolume _terrainVolume;

    void Start() {
        if (GetComponent<Terrain>() != null) {
            type = TerrainType.unity;
            terrain = GetComponent<Terrain>();
            terrainData = terrain.terrainData;
            terrainPos = terrain.transform.position;
        }
        if (GetComponent<Cubiquity.TerrainVolume>() != null) {
            type = TerrainType.cubiquity;
            _terrainVolume = GetComponent<Cubiquity.TerrainVolume>();
            terrainPos = _terrainVolume.transform.position;
        }
    }

    public float GetSandAmount(Vector3 worldPos) {
        switch (type) {
            case TerrainType.unity:
                // Index 4 means the terrain needs at least five splat layers.
                return GetTextureMix(worldPos)[4];
            case TerrainType.cubiquity:
                return GetTextureMix(worldPos)[0];
        }
        return 0;
    }

    private float[] GetTextureMix(Vector3 WorldPos) {
        switch (type) {
            case TerrainType.unity:
                // World offsets map to alphamap cells by proportion: a terrain at x 0 sized 100
                // with a 512-wide alphamap puts world x 50 at cell 256.
                int mapX = (int)(((WorldPos.x - terrainPos.x) / terrainData.size.x) * terrainData.alphamapWidth);
                int mapZ = (int)(((WorldPos.z - terrainPos.z) / terrainData.size.z) * terrainData.alphamapHeight);

                // Get the splat data for this cell as a 1x1xN 3d array (where N = number of textures)
                float[,,] splatmapData = terrainData.GetAlphamaps(mapX, mapZ, 1, 1);

                // Extract the 3D array data to a 1D array:
                float[] cellMix = new float[splatmapData.GetUpperBound(2) + 1];
                for (int n = 0; n < cellMix.Length; n++) {
                    cellMix[n] = splatmapData[0, 0, n];
                }
                return cellMix;
            case TerrainType.cubiquity:
                // Cubiquity voxels are one unit apart, so the offset from the volume origin is
                // truncated to voxel coordinates.
                int mapX2 = (int)(WorldPos.x - terrainPos.x);
                int mapY2 = (int)(WorldPos.y - terrainPos.y);
                int mapZ2 = (int)(WorldPos.z - terrainPos.z);

                Cubiquity.MaterialSet cellMatSet = _terrainVolume.data.GetVoxel(mapX2, mapY2, mapZ2);

                float[] voxelMix = new float[cellMatSet.weights.Length];
                for (uint n = 0; n < cellMatSet.weights.Length; n++) {
                    // Byte weights become 0 to 1: 255 gives 1.0 and 128 about 0.5.
                    voxelMix[n] = cellMatSet.weights[n] / 255f;
                }

                return voxelMix;
        }
        return null;
    }
}
