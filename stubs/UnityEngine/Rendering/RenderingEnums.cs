// Stand-in for the UnityEngine.Rendering enums (Unity engine) that the scripts use.
namespace UnityEngine.Rendering
{
    public enum BuiltinRenderTextureType
    {
        PropertyName = -4,
        ResolvedDepth = 8
    }

    public enum CameraEvent
    {
        AfterEverything = 19
    }

    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1
    }

    public enum ReflectionProbeClearFlags
    {
        SolidColor = 2
    }

    public enum ReflectionProbeMode
    {
        Realtime = 1
    }

    public enum ReflectionProbeRefreshMode
    {
        ViaScripting = 2
    }
}
