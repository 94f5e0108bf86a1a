// Stand-in for UnityStandardAssets.ImageEffects.GlobalFog (Standard Assets): an image effect that draws nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class GlobalFog : MonoBehaviour
    {
    }
}
