// Stand-in for Kino.Motion (KinoMotion motion-blur effect): an image effect that draws nothing.
using UnityEngine;

namespace Kino
{
    public class Motion : MonoBehaviour
    {
    }
}
