// Part of the UNET stand-in (not Unity API): the transport. Sent messages wait in one ordered queue
// and are handed to the receiving connection during the next frame, by a hidden per-process
// object's Update, which also accepts the sockets of other processes' clients and reads theirs.
// The network state lives as long as that object: when it is destroyed (Engine.Reset) every server
// and client state is dropped, without callbacks.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Networking
{
    internal sealed class NetworkPump : MonoBehaviour
    {
        private struct Packet
        {
            public NetworkConnection Target;
            public short MsgType;
            public byte[] Bytes;
            public int Frame;
        }

        private static readonly Queue<Packet> _queue = new Queue<Packet>();
        private static NetworkPump _pump;

        internal static void Ensure()
        {
            if (_pump != null)
                return;
            GameObject go = new GameObject("UNET (network pump)");
            go.hideFlags = HideFlags.HideAndDontSave;
            DontDestroyOnLoad(go);
            _pump = go.AddComponent<NetworkPump>();
        }

        internal static void Post(NetworkConnection target, short msgType, byte[] bytes)
        {
            Ensure();
            _queue.Enqueue(new Packet { Target = target, MsgType = msgType, Bytes = bytes, Frame = Time.frameCount });
        }

        /// <summary>Logs a script's exception as the engine does and goes on.</summary>
        internal static void Report(Exception e)
        {
            Engine.Errors.Add(e);
            Debug.LogException(e);
        }

        private void Update()
        {
            NetworkServer.AcceptPending();
            while (_queue.Count > 0 && _queue.Peek().Frame < Time.frameCount)
            {
                Packet p = _queue.Dequeue();
                try
                {
                    p.Target.Receive(p.MsgType, p.Bytes);
                }
                catch (Exception e)
                {
                    Report(e);
                }
            }
            foreach (NetworkConnection conn in NetworkServer.OpenConnections().Concat(NetworkClient.OpenConnections()).Where(c => c.Socket != null).ToArray())
            {
                try
                {
                    conn.Poll();
                }
                catch (Exception e)
                {
                    Report(e);
                }
            }
        }

        private void OnDestroy()
        {
            if (!ReferenceEquals(_pump, this))
                return;
            _queue.Clear();
            NetworkServer.Clear();
            NetworkClient.Clear();
            ClientScene.Clear();
        }
    }
}
