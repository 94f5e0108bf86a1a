// Stand-in for UnityEngine.TerrainData (Unity engine): keeps its size and alphamap dimensions;
// GetAlphamaps answers zero weights of the right shape.
namespace UnityEngine
{
    public class TerrainData : Object
    {
        public Vector3 size { get; set; } = new Vector3(1000f, 600f, 1000f);

        /// <summary>The setters of the alphamap dimensions are for the host only (Unity's are read-only).</summary>
        public int alphamapWidth { get; set; } = 512;

        public int alphamapHeight { get; set; } = 512;

        public int alphamapLayers { get; set; }

        /// <summary>Splat weights of the area as [height, width, layer].</summary>
        public float[,,] GetAlphamaps(int x, int y, int width, int height)
        {
            return new float[height, width, alphamapLayers];
        }
    }
}
