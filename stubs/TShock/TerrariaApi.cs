// Stand-in for the server's plugin API: the plugin base class, the hooks that the host raises and
// the packet types.
using OTAPI;
using Terraria;

namespace TerrariaApi.Server
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ApiVersionAttribute : Attribute
    {
        /// <summary>
        /// This stub drops both numbers, unlike TerrariaApi, whose attribute keeps them as the API
        /// version the plugin was built for.
        /// </summary>
        public ApiVersionAttribute(int major, int minor)
        {
        }
    }

    public abstract class TerrariaPlugin : IDisposable
    {
        protected TerrariaPlugin(Main game)
        {
        }

        public abstract string Name { get; }
        public abstract string Author { get; }
        public abstract string Description { get; }
        public abstract Version Version { get; }

        public abstract void Initialize();

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public class JoinEventArgs : EventArgs
    {
        public int Who;
    }

    public enum PacketTypes
    {
        Disconnect = 2
    }

    public static class ServerApi
    {
        public static class Hooks
        {
            public static readonly HandlerCollection<EventArgs> GameUpdate = new HandlerCollection<EventArgs>();
            public static readonly HandlerCollection<JoinEventArgs> ServerJoin = new HandlerCollection<JoinEventArgs>();
        }
    }
}

namespace OTAPI
{
    using TerrariaApi.Server;

    // One hook: the handlers that plugins registered, run in order each time the host raises it.
    public class HandlerCollection<TArgs>
    {
        private readonly List<(TerrariaPlugin Plugin, Action<TArgs> Handler)> handlers = new List<(TerrariaPlugin, Action<TArgs>)>();

        public void Register(TerrariaPlugin plugin, Action<TArgs> handler)
        {
            handlers.Add((plugin, handler));
        }

        public void Deregister(TerrariaPlugin plugin, Action<TArgs> handler)
        {
            handlers.Remove((plugin, handler));
        }

        public void Invoke(TArgs args)
        {
            foreach (var registered in handlers.ToArray())
                registered.Handler(args);
        }
    }
}
