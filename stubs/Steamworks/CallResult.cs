// Stand-in for Steamworks.CallResult<T> (Steamworks.NET): receives the result of one asynchronous call.
using System.Collections.Generic;

namespace Steamworks
{
    /// <summary>Calls its handler when the call it was last <see cref="Set"/> to completes.</summary>
    public sealed class CallResult<T> where T : struct
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        private static readonly Dictionary<ulong, CallResult<T>> _waiting = new Dictionary<ulong, CallResult<T>>();
        private readonly APIDispatchDelegate _func;
        private ulong _call;

        private CallResult(APIDispatchDelegate func)
        {
            _func = func;
        }

        public static CallResult<T> Create(APIDispatchDelegate func)
        {
            return new CallResult<T>(func);
        }

        /// <summary>Waits for the given call; a call set earlier and still pending is dropped.</summary>
        public void Set(SteamAPICall_t hAPICall)
        {
            if (_call != 0)
            {
                _waiting.Remove(_call);
            }
            _call = hAPICall.m_SteamAPICall;
            if (_call != 0)
            {
                _waiting[_call] = this;
            }
        }

        internal static void Complete(SteamAPICall_t call, T data)
        {
            if (_waiting.Remove(call.m_SteamAPICall, out CallResult<T> result))
            {
                result._call = 0;
                result._func(data, false);
            }
        }
    }
}
