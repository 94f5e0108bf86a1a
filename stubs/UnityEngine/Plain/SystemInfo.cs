// Stand-in for UnityEngine.SystemInfo (Unity engine): every format is supported.
namespace UnityEngine
{
    public static class SystemInfo
    {
        public static bool SupportsRenderTextureFormat(RenderTextureFormat format)
        {
            return true;
        }
    }
}
