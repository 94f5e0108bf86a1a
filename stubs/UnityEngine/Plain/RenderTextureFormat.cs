// Stand-in for UnityEngine.RenderTextureFormat, RenderTextureReadWrite and FilterMode (Unity engine).
namespace UnityEngine
{
    public enum RenderTextureFormat
    {
        Depth = 1,
        RFloat = 14
    }

    public enum RenderTextureReadWrite
    {
        Linear = 1
    }

    public enum FilterMode
    {
        Point = 0
    }
}
