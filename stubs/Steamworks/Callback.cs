// Stand-in for Steamworks.Callback<T> (Steamworks.NET): a handler registered for one callback type.
using System.Collections.Generic;

namespace Steamworks
{
    /// <summary>A registered handler for callbacks of type T, called when they are delivered.</summary>
    public sealed class Callback<T> where T : struct
    {
        public delegate void DispatchDelegate(T param);

        private static readonly List<Callback<T>> _registered = new List<Callback<T>>();
        private readonly DispatchDelegate _func;

        private Callback(DispatchDelegate func)
        {
            _func = func;
        }

        /// <summary>Registers the handler; it stays registered for the rest of the process.</summary>
        public static Callback<T> Create(DispatchDelegate func)
        {
            var callback = new Callback<T>(func);
            _registered.Add(callback);
            return callback;
        }

        internal static void Dispatch(T data)
        {
            foreach (Callback<T> callback in _registered.ToArray())
            {
                callback._func(data);
            }
        }
    }
}
