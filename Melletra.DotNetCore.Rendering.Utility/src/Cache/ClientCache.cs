using Melletra.DotNetCore.Connections.Client;

namespace Melletra.DotNetCore.Rendering.Utility.Cache
{
    /// <summary>
    /// The cache of clients made from a client provider; no caller reads a cached client yet.
    /// </summary>
    public class ClientCache
    {
        public ClientCache(ClientProvider clientProvider)
        {
        }
    }
}
