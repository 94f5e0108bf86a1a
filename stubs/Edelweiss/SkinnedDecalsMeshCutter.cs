// Stand-in for Edelweiss.DecalSystem.SkinnedDecalsMeshCutter (Edelweiss Decal System plug-in):
// there is no geometry to cut.
namespace Edelweiss.DecalSystem
{
    public class SkinnedDecalsMeshCutter
    {
        public void CutDecalsPlanes(SkinnedDecalsMesh decalsMesh)
        {
        }
    }
}
