using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Net.Http.Headers;
using Newtonsoft.Json;

namespace SellaLor.Auth
{
    /// <summary>
    /// OAuth 2 base: a subclass gets the first tokens (AuthorizeClient); this class sends the
    /// access token as a Bearer token and renews it with the refresh token when it is missing or
    /// expired.
    /// </summary>
    public abstract class MelletraOAuthBase : IMelletraAuth
    {
        protected MelletraOAuthBase(string clientID)
        {
            ClientID = clientID;
        }

        public string ClientID { get; private set; }
        public string RefreshToken { get; set; }
        public string Token { get; set; }

        /// <summary>
        /// Local time at which Token stops being valid.
        /// </summary>
        public DateTime Expires { get; set; }

        public abstract Task<bool> AuthorizeClient(CancellationToken cancelToken, string domain, string scope);

        public string GetUriFromBuilder(UriBuilder builder)
        {
            return builder.Uri.AbsoluteUri;
        }

        public async Task EnsureAuthenticatedAsync(MelletraClient client, CancellationToken cancelToken)
        {
            if (string.IsNullOrEmpty(Token) || DateTime.Now >= Expires)
            {
                var tokenResponse = await client.PostFormUrlEncodedAsync<TokenResponse>(cancelToken, "/api/oauth2/token",
                    new Dictionary<string, string>
                    {
                        { "grant_type", "refresh_token" },
                        { "refresh_token", RefreshToken },
                        { "client_id", ClientID }
                    });
                Token = tokenResponse.AccessToken;
                if (!string.IsNullOrEmpty(tokenResponse.RefreshToken))
                    RefreshToken = tokenResponse.RefreshToken;
                Expires = DateTime.Now.AddSeconds(tokenResponse.ExpiresIn);
            }

            client.HttpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Token);
        }
    }

    /// <summary>
    /// Reply of the OAuth 2 token endpoint.
    /// </summary>
    public class TokenResponse
    {
        [JsonProperty(PropertyName = "access_token")]
        public string AccessToken { get; set; }

        [JsonProperty(PropertyName = "refresh_token")]
        public string RefreshToken { get; set; }

        [JsonProperty(PropertyName = "expires_in")]
        public long ExpiresIn { get; set; }
    }
}
