// Stand-in for tk2dBaseSprite (2D Toolkit): keeps its sprite name, color and scale; draws nothing.
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class tk2dBaseSprite : MonoBehaviour
{
    private tk2dSpriteDefinition _currentSprite = new tk2dSpriteDefinition();

    public Color color { get; set; } = Color.white;

    public Vector3 scale { get; set; } = Vector3.one;

    /// <summary>The sprite shown, named as set by SetSprite (empty until then).</summary>
    public tk2dSpriteDefinition CurrentSprite
    {
        get { return _currentSprite; }
    }

    /// <summary>Shows the named sprite; with no collection to look in, every name is found.</summary>
    public bool SetSprite(string spriteName)
    {
        _currentSprite = new tk2dSpriteDefinition { name = spriteName };
        return true;
    }
}
