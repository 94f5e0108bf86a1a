// Stand-in for Steamworks.SteamAPI (Steamworks.NET): the callback queue of the in-memory Steam stand-in.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    /// <summary>
    /// Holds the callbacks and call results that the stand-in's Steam methods queue. They are
    /// delivered by <see cref="RunCallbacks"/>, which the SteamManager stand-in runs once a frame;
    /// never inside the call that queued them.
    /// </summary>
    public static class SteamAPI
    {
        private static readonly Queue<Action> _pending = new Queue<Action>();
        private static bool _dispatching;
        private static ulong _lastCall;

        /// <summary>
        /// Delivers the queued callbacks and call results; callbacks queued during delivery wait
        /// for the next run.
        /// </summary>
        public static void RunCallbacks()
        {
            if (_dispatching)
            {
                return;
            }
            _dispatching = true;
            try
            {
                for (int n = _pending.Count; n > 0 && _pending.Count > 0; n--)
                {
                    _pending.Dequeue()();
                }
            }
            finally
            {
                _dispatching = false;
            }
        }

        internal static void Post<T>(T data) where T : struct
        {
            _pending.Enqueue(() => Callback<T>.Dispatch(data));
        }

        internal static SteamAPICall_t PostCall<T>(T data) where T : struct
        {
            var call = new SteamAPICall_t(++_lastCall);
            _pending.Enqueue(() => CallResult<T>.Complete(call, data));
            return call;
        }

        internal static void ClearPending()
        {
            _pending.Clear();
        }
    }
}
