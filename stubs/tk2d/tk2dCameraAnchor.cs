// Stand-in for tk2dCameraAnchor (2D Toolkit): keeps the viewport point it is anchored to.
using UnityEngine;

public class tk2dCameraAnchor : MonoBehaviour
{
    public Vector2 AnchorViewPort { get; set; }
}
