using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Melletra.DotNetCore.Labs.Services.LabsServicesApi.Auth;
using Newtonsoft.Json;

namespace Melletra.DotNetCore.Labs.Services.LabsServicesApi
{
    /// <summary>
    /// Client of the CRUD applications of a Melletra instance (https://{domain}); each user's
    /// application carries the header token the add-in keeps as its Labs key.
    /// </summary>
    public class MelletraCrudClient
    {
        private const string ApplicationsUrl = "/api/crud/v1/applications";
        private readonly LabsHttp _http;
        private readonly string _username;

        public MelletraCrudClient(LabsAuth auth, string username, string domain, LabsClientProxy proxy)
        {
            _username = username;
            _http = new LabsHttp(auth, $"https://{domain}", proxy);
        }

        /// <summary>
        /// The application the header token belongs to; throws when the token is refused.
        /// </summary>
        public async Task<CrudApplication> GetApplicationByHeaderTokenAsync(CancellationToken token)
        {
            return await _http.SendAsync<CrudApplication>(token, HttpMethod.Get, ApplicationsUrl + "/me")
                   ?? throw new InvalidOperationException("No application holds this header token.");
        }

        /// <summary>
        /// Null when the instance has no application of that name.
        /// </summary>
        public Task<CrudApplication> GetApplicationAsync(CancellationToken token, string domain, string appName)
        {
            return _http.SendAsync<CrudApplication>(token, HttpMethod.Get, $"{ApplicationsUrl}/{Uri.EscapeDataString(appName)}");
        }

        public Task<CrudApplication> RefreshTokenAsync(CancellationToken token, string appId)
        {
            return _http.SendAsync<CrudApplication>(token, HttpMethod.Post, $"{ApplicationsUrl}/{Uri.EscapeDataString(appId)}/token");
        }

        public Task<CrudApplication> CreateApplicationAsync(CancellationToken token, string appName, string domain)
        {
            return _http.SendAsync<CrudApplication>(token, HttpMethod.Post, ApplicationsUrl, new { name = appName, owner = _username });
        }
    }

    public class CrudApplication
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("headerToken")]
        public string HeaderToken { get; set; }
    }
}

namespace Melletra.DotNetCore.Labs.Services.LabsServicesApi.Manager
{
    public static class MelletraCrudQueryValueManager
    {
        /// <summary>
        /// One application per user and instance, e.g. "officeaddin_jane@acme.example_acme.example".
        /// </summary>
        public static string GetAppName(string domain, string username)
        {
            return $"officeaddin_{username}_{domain}".ToLowerInvariant();
        }
    }
}
