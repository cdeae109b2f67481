/*
 * Body for checking a two-factor code: a token and the code. Remember is always sent, because a
 * bool is never null and so is never dropped.
 */
using Newtonsoft.Json;

namespace SellaLor.Model.Auth.Request
{
    public class ValidateTwoFactorAuthRequest
    {
        [JsonProperty(PropertyName = "token", NullValueHandling = (NullValueHandling.Ignore))]
        public string Token { get; set; }

        [JsonProperty(PropertyName = "code", NullValueHandling = (NullValueHandling.Ignore))]
        public string Code { get; set; }

        [JsonProperty(PropertyName = "remember", NullValueHandling = (NullValueHandling.Ignore))]
        public bool Remember { get; set; }
    }
}
