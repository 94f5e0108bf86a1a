// Stand-ins for UNET's remote-call attributes (Unity networking): marks only. The methods they mark
// are called directly; in one process that runs them where host mode would.
using System;

namespace UnityEngine.Networking
{
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute
    {
        public int channel;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute
    {
        public int channel;
    }
}
