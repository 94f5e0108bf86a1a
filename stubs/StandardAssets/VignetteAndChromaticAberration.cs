// Stand-in for UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration (Standard Assets):
// an image effect that draws nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class VignetteAndChromaticAberration : MonoBehaviour
    {
    }
}
