// Stand-in for UnityStandardAssets.ImageEffects.DepthOfField (Standard Assets): keeps its settings; draws nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class DepthOfField : MonoBehaviour
    {
        public float focalLength = 10f;
        public float aperture = 0.5f;
        public Transform focalTransform;
    }
}
