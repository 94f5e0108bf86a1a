/*
 * ScriptableObject asset holding a single Texture2DArray reference.
 */
using UnityEngine;

public class GalvavelTextureArray : ScriptableObject
{
    public Texture2DArray Array;

}
