// Stand-in for touchBendingPlayerListener (Touch Bending plug-in, global namespace): keeps its
// speed; no foliage is bent.
using UnityEngine;

public class touchBendingPlayerListener : MonoBehaviour
{
    public float maxSpeed;
}
