// Stand-in for UnityEngine.Terrain (Unity engine): keeps its data.
namespace UnityEngine
{
    public class Terrain : Behaviour
    {
        public TerrainData terrainData { get; set; }
    }
}
