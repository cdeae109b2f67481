using Melletra.DotNetCore.Connections.Client;

namespace Melletra.DotNetCore.Rendering.Utility.Cache
{
    /// <summary>
    /// Holds the client provider that the cached clients are made from.
    /// </summary>
    public class ClientCache
    {
        private readonly ClientProvider _clientProvider;

        public ClientCache(ClientProvider clientProvider)
        {
            _clientProvider = clientProvider;
        }
    }
}
