/*
 * Sends the Labs services' JSON requests over HTTP. LabsClient builds one LabsHttp from the auth,
 * base address and optional proxy and hands it to its AuthenticationManager, which picks each
 * request's path and body. LabsHttp serializes the body, lets the LabsAuth add its header, sends
 * the request and turns the reply into the requested type, reading 404 as null. The proxy settings
 * shape the HttpClientHandler only once, when LabsHttp is built.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Melletra.DotNetCore.Labs.Services.LabsServicesApi.Auth;
using Newtonsoft.Json;

namespace Melletra.DotNetCore.Labs.Services.LabsServicesApi
{
    /// <summary>
    /// The LabsHttp constructor reads these settings once; Domain, Username and Password count only
    /// for the Http type with RequiresAuth set.
    /// </summary>
    public class LabsClientProxy
    {
        public enum ProxyType
        {
            Http,
            Socks,
            None,
            Default
        }

        public string Domain { get; set; }
        public string Password { get; set; }
        public int Port { get; set; }
        public bool RequiresAuth { get; set; }
        public string Server { get; set; }
        public string Username { get; set; }
        public ProxyType Type { get; set; }
    }

    /// <summary>
    /// Sends JSON requests to one base address with the given auth and proxy.
    /// </summary>
    public class LabsHttp
    {
        private readonly LabsAuth _auth;
        private readonly HttpClient _client;

        public LabsHttp(LabsAuth auth, string baseUrl, LabsClientProxy proxy)
        {
            _auth = auth;
            var handler = new HttpClientHandler();
            // Http routes through Server:Port, e.g. Server "proxyhost" and Port 8080 give
            // "proxyhost:8080", and local addresses bypass the proxy; None turns proxying off; a
            // null proxy or any other type keeps the handler's default proxy behavior.
            if (proxy != null && proxy.Type == LabsClientProxy.ProxyType.Http)
            {
                handler.Proxy = new WebProxy($"{proxy.Server}:{proxy.Port}", true, null,
                    proxy.RequiresAuth ? new NetworkCredential(proxy.Username, proxy.Password, proxy.Domain) : null);
            }
            else if (proxy != null && proxy.Type == LabsClientProxy.ProxyType.None)
            {
                handler.UseProxy = false;
            }
            _client = new HttpClient(handler) { BaseAddress = new Uri(baseUrl) };
        }

        /// <summary>
        /// Returns null on 404; any other failure throws.
        /// </summary>
        public async Task<T> SendAsync<T>(CancellationToken token, HttpMethod method, string path, object body = null) where T : class
        {
            using (var request = new HttpRequestMessage(method, path))
            {
                if (body != null)
                {
                    request.Content = new StringContent(JsonConvert.SerializeObject(body), System.Text.Encoding.UTF8, "application/json");
                }
                // Auth is applied to each request, so one LabsHttp sends the same credentials on
                // every call.
                _auth.Authorize(request);
                using (var response = await _client.SendAsync(request, token))
                {
                    // 404 is checked before EnsureSuccessStatusCode, so a missing resource gives
                    // null while any other non-success status throws HttpRequestException.
                    if (response.StatusCode == HttpStatusCode.NotFound)
                    {
                        return null;
                    }
                    response.EnsureSuccessStatusCode();
                    return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
                }
            }
        }
    }

    /// <summary>
    /// Client of the Labs services back end.
    /// </summary>
    public class LabsClient
    {
        /// <summary>
        /// With no proxy the handler's default proxy behavior applies.
        /// </summary>
        public LabsClient(LabsAuth auth, string baseUrl) : this(auth, baseUrl, null)
        {
        }

        public LabsClient(LabsAuth auth, string baseUrl, LabsClientProxy proxy)
        {
            Authentication = new AuthenticationManager(new LabsHttp(auth, baseUrl, proxy));
        }

        public AuthenticationManager Authentication { get; private set; }

        public class AuthenticationManager
        {
            private readonly LabsHttp _http;

            public AuthenticationManager(LabsHttp http)
            {
                _http = http;
            }

            /// <summary>
            /// Registers the Melletra instance with its API key and returns the Labs token for it.
            /// </summary>
            public Task<RegisterCustomerResponse> RegisterCustomerAsync(CancellationToken token, string domain, string melletraApiKey)
            {
                // The anonymous body serializes as {"domain":...,"melletraApiKey":...}, keeping
                // the names as written; a 404 gives a null response.
                return _http.SendAsync<RegisterCustomerResponse>(token, HttpMethod.Post, "/api/v1/customers/register",
                    new { domain, melletraApiKey });
            }
        }
    }

    public class RegisterCustomerResponse
    {
        [JsonProperty("authToken")]
        public string AuthToken { get; set; }
    }
}
