// Stand-in for PlayWay.Water.WaterGeometry (PlayWay Water plug-in): keeps its geometry type;
// OnValidate rebuilds nothing.
namespace PlayWay.Water
{
    public class WaterGeometry
    {
        public enum Type
        {
            RadialGrid,
            UniformGrid
        }

        public Type GeometryType { get; set; }

        public void OnValidate(Water water)
        {
        }
    }
}
