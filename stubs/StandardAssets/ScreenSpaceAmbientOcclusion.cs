// Stand-in for UnityStandardAssets.ImageEffects.ScreenSpaceAmbientOcclusion (Standard Assets): an
// image effect that draws nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class ScreenSpaceAmbientOcclusion : MonoBehaviour
    {
    }
}
