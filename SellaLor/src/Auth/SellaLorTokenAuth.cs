/*
 * Authenticates every request with a fixed developer token sent in a header, with no sign-in round
 * trip.
 */
using System.Threading;
using System.Threading.Tasks;

namespace SellaLor.Auth
{
    /// <summary>
    /// Uses an API (developer) token.
    /// </summary>
    public class SellaLorTokenAuth : IMelletraAuth
    {
        public SellaLorTokenAuth(string apiToken)
        {
            ApiToken = apiToken;
        }

        public string ApiToken { get; private set; }

        public Task EnsureAuthenticatedAsync(MelletraClient client, CancellationToken cancelToken)
        {
            // Any earlier value is removed first, so repeated calls leave a single header.
            AuthHeaders.Set(client, AuthHeaders.DeveloperToken, ApiToken);
            return Task.FromResult(0);
        }
    }
}
