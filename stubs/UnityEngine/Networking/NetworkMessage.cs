// Stand-in for UnityEngine.Networking.NetworkMessage, NetworkMessageDelegate and MsgType (Unity
// networking, UNET): a received message as its handler sees it.
namespace UnityEngine.Networking
{
    public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

    public class NetworkMessage
    {
        public short msgType;
        public NetworkConnection conn;
        public NetworkReader reader;
        public int channelId;

        public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
        {
            return reader.ReadMessage<TMsg>();
        }
    }

    /// <summary>The system message ids (user ids start above Highest).</summary>
    public class MsgType
    {
        public const short Connect = 32;
        public const short Disconnect = 33;
        public const short Ready = 35;
        public const short AddPlayer = 37;
        public const short RemovePlayer = 38;
        public const short Highest = 47;
    }
}
