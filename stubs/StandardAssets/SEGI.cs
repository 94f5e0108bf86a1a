// Stand-in for SEGI (Sonic Ether global illumination effect, global namespace): keeps its sky
// colour and sun; draws nothing.
using UnityEngine;

public class SEGI : MonoBehaviour
{
    public Color skyColor;
    public Light sun;
}
