// Stand-in for RootMotion.FinalIK.FABRIK (Final IK plug-in): keeps its solver; no bones are moved.
using UnityEngine;

namespace RootMotion.FinalIK
{
    public class FABRIK : MonoBehaviour
    {
        public IKSolverFABRIK solver = new IKSolverFABRIK();

        public IKSolver GetIKSolver()
        {
            return solver;
        }
    }
}
