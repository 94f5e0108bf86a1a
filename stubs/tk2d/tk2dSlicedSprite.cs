// Stand-in for tk2dSlicedSprite (2D Toolkit): a nine-sliced sprite that keeps its size in pixels.
using UnityEngine;

public class tk2dSlicedSprite : tk2dBaseSprite
{
    public Vector2 dimensions { get; set; } = new Vector2(50f, 50f);
}
