/*
 * Turns a stored connection into an auth object for signing in. The caller either names a
 * connection type or lets DetermineConnectionType infer one from the connection's flags and
 * decrypted credentials, and CreateAuth then builds the matching auth object. One shared instance
 * is reached through Instance.
 */
using SellaLor;
using SellaLor.Auth;
using Melletra.DotNetCore.Connections.Helpers;
using Melletra.DotNetCore.Utility;

namespace Melletra.DotNetCore.Connections.Auth
{
    public class MitaLorAuthProvider : ClientAuthProvider
    {
        private static MitaLorAuthProvider _instance;

        /// <summary>
        /// Built on first read and reused afterwards, so every caller gets the same provider.
        /// </summary>
        public static MitaLorAuthProvider Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MitaLorAuthProvider();
                }
                return _instance;
            }
        }

        public IMelletraAuth CreateAuth(MelletraConnection connection)
        {
            return CreateAuth(connection, DetermineConnectionType(connection));
        }

        /// <summary>
        /// Each forced type builds its auth from the matching decrypted connection property; a type
        /// with no case, such as one added to the enum later, falls to the final case and yields
        /// null.
        /// </summary>
        public IMelletraAuth CreateAuth(MelletraConnection connection, AccountHelper.ConnectionType connectionType)
        {
            // Auto means the type is taken from the connection's own settings.
            if (connectionType == AccountHelper.ConnectionType.Auto)
            {
                connectionType = DetermineConnectionType(connection);
            }

            return
                MatchCase.For(connectionType)
                    .Case(AccountHelper.ConnectionType.ForceOAuth,
                        () =>
                            new MelletraOAuthAuthorizationCode(AccountHelper.OAuthClientId,
                                AccountHelper.OAuthRedirectUri)
                            {
                                RefreshToken = connection.OAuthToken,
                            })
                    .Case(AccountHelper.ConnectionType.ForceApiKey, () => new SellaLorTokenAuth(connection.ApiKey))
                    .Case(AccountHelper.ConnectionType.ForceUsernameAndPassword,
                        () => new MelletraUsernameAuth(connection.Username, connection.Password))
                    .Case(AccountHelper.ConnectionType.ForceSSO, () => new MelletraSessionAuth(connection.LastSessionToken))
                    .Case(c => true, (object)null)
                    .Match<IMelletraAuth>();
        }

        /// <summary>
        /// Checks are listed in priority order with an API-key catch-all last; for example, IsSSO
        /// true with an empty LastSessionToken, plus a username and password, gives
        /// ForceUsernameAndPassword.
        /// </summary>
        public AccountHelper.ConnectionType DetermineConnectionType(MelletraConnection connection)
        {
            return MatchCase.For(connection)
                .Case(c => c.UseOAuth, AccountHelper.ConnectionType.ForceOAuth)
                .Case(c => c.IsSSO && !string.IsNullOrEmpty(c.LastSessionToken),
                    AccountHelper.ConnectionType.ForceSSO)
                .Case(c => !string.IsNullOrEmpty(c.Username) && !string.IsNullOrEmpty(c.Password),
                    AccountHelper.ConnectionType.ForceUsernameAndPassword)
                .Case(c => true, AccountHelper.ConnectionType.ForceApiKey)
                .Match<AccountHelper.ConnectionType>();
        }
    }
}
