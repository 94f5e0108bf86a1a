// Stand-in for UnityStandardAssets.ImageEffects.Fisheye (Standard Assets): keeps its strength; draws nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class Fisheye : MonoBehaviour
    {
        public float strengthX = 0.05f;
        public float strengthY = 0.05f;
    }
}
