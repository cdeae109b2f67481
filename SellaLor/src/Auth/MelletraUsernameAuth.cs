using System;
using System.Security.Authentication;
using System.Threading;
using System.Threading.Tasks;
using SellaLor.Model.Auth;
using SellaLor.Model.Auth.Request;

namespace SellaLor.Auth
{
    /// <summary>
    /// Signs in with username and password on first use and sends the session id (sid) the
    /// sign-in returns on every request.
    /// </summary>
    public class MelletraUsernameAuth : IMelletraAuth
    {
        public MelletraUsernameAuth(string username, string password)
        {
            Username = username;
            Password = password;
        }

        public string Username { get; private set; }
        public string Password { get; private set; }

        /// <summary>
        /// The sid of the last successful sign-in; null until then.
        /// </summary>
        public string SessionToken { get; private set; }

        public async Task EnsureAuthenticatedAsync(MelletraClient client, CancellationToken cancelToken)
        {
            if (SessionToken == null)
            {
                var response = await client.Auth.LoginAsync(cancelToken,
                    new AuthenticationRequest { UserName = Username, Password = Password });

                if (response is TwoFactorAuthenticationResponse)
                    throw new AuthenticationException("The account requires two-factor authentication.");
                var sid = (response as AuthenticationResponse)?.SID;
                if (string.IsNullOrEmpty(sid))
                    throw new AuthenticationException("The username or password was not accepted.");
                SessionToken = sid;
            }

            AuthHeaders.Set(client, AuthHeaders.Session, SessionToken);
        }
    }
}
