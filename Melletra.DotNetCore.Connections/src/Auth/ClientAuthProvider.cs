using Melletra.DotNetCore.Connections.Helpers;
using SellaLor;
using SellaLor.Auth;
namespace Melletra.DotNetCore.Connections.Auth
{
    /// <summary>
    /// Authentication interface that given a connection determines the correct IMelletraAuth
    /// </summary>
    public interface ClientAuthProvider
    {
        /// <summary>
        /// Chooses the auth scheme from the connection's own settings.
        /// </summary>
        IMelletraAuth CreateAuth(MelletraConnection connection);
        /// <summary>
        /// Same as above, but the caller states the connection type instead of having it inferred.
        /// </summary>
        IMelletraAuth CreateAuth(MelletraConnection connection, AccountHelper.ConnectionType connectionType);

    }
}
