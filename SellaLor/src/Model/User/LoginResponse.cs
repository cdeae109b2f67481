using Newtonsoft.Json;

namespace SellaLor.Model.User
{
    /// <summary>
    /// Reply of POST /api/content/v2/authentication (SAML sign-in).
    /// </summary>
    public class LoginResponse
    {
        [JsonProperty(PropertyName = "success")]
        public bool Success { get; set; }

        [JsonProperty(PropertyName = "sessionToken")]
        public string SessionToken { get; set; }
    }

    /// <summary>
    /// Body of POST /api/content/v2/authentication.
    /// </summary>
    public class SamlLoginRequest
    {
        [JsonProperty(PropertyName = "samlResponse")]
        public string SamlResponse { get; set; }
    }
}
