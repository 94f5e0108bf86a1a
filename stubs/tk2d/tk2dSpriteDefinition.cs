// Stand-in for tk2dSpriteDefinition (2D Toolkit): one sprite of a collection, known by its name.
using System;

[Serializable]
public class tk2dSpriteDefinition
{
    public string name = string.Empty;
}
