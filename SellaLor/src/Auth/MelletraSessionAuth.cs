using System.Threading;
using System.Threading.Tasks;

namespace SellaLor.Auth
{
    /// <summary>
    /// Uses a session token (sid) got earlier, e.g. from a SAML sign-in.
    /// </summary>
    public class MelletraSessionAuth : IMelletraAuth
    {
        public MelletraSessionAuth(string sessionToken)
        {
            SessionToken = sessionToken;
        }

        public string SessionToken { get; private set; }

        public Task EnsureAuthenticatedAsync(MelletraClient client, CancellationToken cancelToken)
        {
            AuthHeaders.Set(client, AuthHeaders.Session, SessionToken);
            return Task.FromResult(0);
        }
    }
}
