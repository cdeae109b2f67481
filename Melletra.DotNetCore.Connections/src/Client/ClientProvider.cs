using Melletra.DotNetCore.Connections.Auth;
using SellaLor.Auth;

namespace Melletra.DotNetCore.Connections.Client
{
    /// <summary>
    /// Builds clients for a connection, with the connection's proxy and the auth the provider
    /// chooses for it.
    /// </summary>
    public class ClientProvider
    {
        private readonly ClientAuthProvider _authProvider;

        public ClientProvider(ClientAuthProvider authProvider)
        {
            _authProvider = authProvider;
        }

        public MitaLorClient GetUnauthenticatedClient(MelletraConnection connection)
        {
            return new MitaLorClient(new MelletraUnauthenticatedAuth(), connection, connection.ClientProxy);
        }

        public MitaLorClient CreateClient(MelletraConnection connection, IMelletraAuth auth = null)
        {
            return new MitaLorClient(auth ?? _authProvider.CreateAuth(connection), connection, connection.ClientProxy);
        }
    }
}
