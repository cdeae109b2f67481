/*
 * Sign-in reply for the case where a second factor is needed, carrying a status, a token and a
 * masked phone under twoFactorInfo.
 */
using Newtonsoft.Json;

namespace SellaLor.Model.Auth
{
    public class TwoFactorAuthenticationResponse : IAuthenticationResponse
    {
        [JsonProperty(PropertyName = "twoFactorInfo", NullValueHandling = (NullValueHandling.Ignore))]
        public TwoFactorInfo TwoFactorInfo { get; set; }

        /// <summary>
        /// Fixed true, the counterpart of the false in AuthenticationResponse, so callers can
        /// branch on the interface alone.
        /// </summary>
        public bool RequiresTwoFactorAuth()
        {
            return true;
        }
    }

    public class TwoFactorInfo
    {
        [JsonProperty(PropertyName = "status", NullValueHandling = (NullValueHandling.Ignore))]
        public string Status { get; set; }

        [JsonProperty(PropertyName = "token", NullValueHandling = (NullValueHandling.Ignore))]
        public string Token { get; set; }

        [JsonProperty(PropertyName = "phoneMask", NullValueHandling = (NullValueHandling.Ignore))]
        public string PhoneMask { get; set; }
    }
}
