// Stand-in for UnityEngine.Networking.Match.NetworkMatch (Unity networking, UNET matchmaking): there
// is no matchmaking service offline, so it lists nothing and does nothing.
namespace UnityEngine.Networking.Match
{
    public class NetworkMatch : MonoBehaviour
    {
    }
}
