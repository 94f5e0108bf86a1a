// Stand-in for UnityStandardAssets.ImageEffects.Bloom (Standard Assets): an image effect that draws nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class Bloom : MonoBehaviour
    {
    }
}
