// Stand-in for RootMotion.FinalIK.IKSolver, IKSolverHeuristic and IKSolverFABRIK (Final IK plug-in):
// keep the IK position and weight; a heuristic solver's IK position is its target's position.
using System;
using UnityEngine;

namespace RootMotion.FinalIK
{
    [Serializable]
    public class IKSolver
    {
        public Vector3 IKPosition;

        public float IKPositionWeight = 1f;

        public virtual Vector3 GetIKPosition()
        {
            return IKPosition;
        }

        public void SetIKPositionWeight(float weight)
        {
            IKPositionWeight = Mathf.Clamp(weight, 0f, 1f);
        }

        public float GetIKPositionWeight()
        {
            return IKPositionWeight;
        }
    }

    [Serializable]
    public class IKSolverHeuristic : IKSolver
    {
        public Transform target;

        public override Vector3 GetIKPosition()
        {
            return target != null ? target.position : IKPosition;
        }
    }

    [Serializable]
    public class IKSolverFABRIK : IKSolverHeuristic
    {
    }
}
