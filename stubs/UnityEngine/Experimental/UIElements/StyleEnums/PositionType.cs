// Stand-in for UnityEngine.Experimental.UIElements.StyleEnums (Unity engine): the scripts import the
// namespace and use nothing of it; this enum only makes the namespace exist.
namespace UnityEngine.Experimental.UIElements.StyleEnums
{
    public enum PositionType
    {
        Relative,
        Absolute
    }
}
