/*
 * Sign-in request body. The constructor defaults Locale to "en-US". Null strings are left out of
 * the JSON, so setting Locale to null drops the field, while the bool Base64 is always sent.
 */
using Newtonsoft.Json;

namespace SellaLor.Model.Auth.Request
{
    public class AuthenticationRequest
    {
        public AuthenticationRequest()
        {
            Locale = "en-US";
        }

        [JsonProperty(PropertyName = "username", NullValueHandling = (NullValueHandling.Ignore))]
        public string UserName { get; set; }

        [JsonProperty(PropertyName = "password", NullValueHandling = (NullValueHandling.Ignore))]
        public string Password { get; set; }

        [JsonProperty(PropertyName = "base64", NullValueHandling = (NullValueHandling.Ignore))]
        public bool Base64 { get; set; }

        [JsonProperty(PropertyName = "locale", NullValueHandling = (NullValueHandling.Ignore))]
        public string Locale { get; set; }
    }
}
