// Stand-in for UnityEngine.Texture, Texture2D and Texture2DArray (Unity engine): plain assets.
namespace UnityEngine
{
    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
    }

    public class Texture2DArray : Texture
    {
    }
}
