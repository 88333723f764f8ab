// Stand-in for the XT application server (only its service contracts exist): written from the clients' calls.
using System;
using System.Collections.Concurrent;
using System.ServiceModel;
using System.Threading;
using XTCoreConnector;

namespace XTServer
{
    /// <summary>
    /// The session handles StartConnection hands out, each with the in-process backend and the plug-in core
    /// clients that work over its XTApplication
    /// </summary>
    public static class Sessions
    {
        private static readonly ConcurrentDictionary<int, CoreClient> _clients = new ConcurrentDictionary<int, CoreClient>();
        private static readonly ConcurrentDictionary<Tuple<int, Type>, object> _plugins = new ConcurrentDictionary<Tuple<int, Type>, object>();
        private static readonly Lazy<CoreClient> _anonymous = new Lazy<CoreClient>(() => new CoreClient());
        private static int _lastHandle;

        /// <summary>
        /// The backend for the calls that take no handle
        /// </summary>
        public static CoreClient Anonymous => _anonymous.Value;

        public static int Start()
        {
            var client = new CoreClient();
            int handle = Interlocked.Increment(ref _lastHandle);
            _clients[handle] = client;
            return handle;
        }

        /// <summary>
        /// The backend of the session; handle 0 is a client's call before StartConnection (the first password)
        /// </summary>
        public static CoreClient Get(int handle)
        {
            if (handle == 0)
            {
                return Anonymous;
            }
            if (!_clients.TryGetValue(handle, out CoreClient client))
            {
                throw new FaultException("Unknown session handle " + handle);
            }
            return client;
        }

        /// <summary>
        /// The plug-in core client of this session, handed the session's XTApplication when it is made
        /// </summary>
        public static T Plugin<T>(int handle, Action<T, object> handOn) where T : new()
        {
            return (T)_plugins.GetOrAdd(Tuple.Create(handle, typeof(T)), key =>
            {
                var plugin = new T();
                handOn(plugin, Get(handle).GetApplication());
                return plugin;
            });
        }
    }
}
