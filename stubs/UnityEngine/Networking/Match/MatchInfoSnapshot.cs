// Stand-in for UnityEngine.Networking.Match.MatchInfoSnapshot (Unity networking, UNET matchmaking):
// one listed match; offline none is ever listed.
namespace UnityEngine.Networking.Match
{
    public class MatchInfoSnapshot
    {
    }
}
