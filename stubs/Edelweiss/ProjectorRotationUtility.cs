// Stand-in for Edelweiss.DecalSystem.ProjectorRotationUtility (Edelweiss Decal System plug-in): the
// rotation of a projector that projects along its negative y axis.
using UnityEngine;

namespace Edelweiss.DecalSystem
{
    public static class ProjectorRotationUtility
    {
        /// <summary>A rotation whose down axis is the projection direction and whose z axis leans to upwards.</summary>
        public static Quaternion ProjectorRotation(Vector3 forward, Vector3 upwards)
        {
            return Quaternion.LookRotation(forward, upwards) * Quaternion.Euler(-90f, 0f, 0f);
        }
    }
}
