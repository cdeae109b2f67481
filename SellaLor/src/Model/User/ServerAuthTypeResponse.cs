using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SellaLor.Model.User
{
    /// <summary>
    /// Reply of GET /api/identity/v1/authentication/method, e.g. {"type":"password"} or {"type":"saml2","url":"…"}.
    /// </summary>
    public class ServerAuthTypeResponse
    {
        [JsonProperty(PropertyName = "type")]
        [JsonConverter(typeof(StringEnumConverter))]
        public ServerAuthentication Type { get; set; }

        /// <summary>
        /// Sign-in page of the identity provider, for single sign-on.
        /// </summary>
        [JsonProperty(PropertyName = "url", NullValueHandling = NullValueHandling.Ignore)]
        public string Url { get; set; }
    }
}
