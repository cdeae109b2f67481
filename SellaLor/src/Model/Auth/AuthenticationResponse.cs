/*
 * Sign-in reply holding the user, session id and customer details, along with the user record type
 * nested inside it. It implements IAuthenticationResponse, as TwoFactorAuthenticationResponse
 * does. RequiresTwoFactorAuth returns a fixed false here and true there, so code holding the
 * interface can tell the two replies apart without a type check.
 */
using Newtonsoft.Json;

namespace SellaLor.Model.Auth
{
    public class AuthenticationResponse : IAuthenticationResponse
    {
        [JsonProperty(PropertyName = "user", NullValueHandling = NullValueHandling.Ignore)]
        public AuthenticationResponseUser User { get; set; }

        [JsonProperty(PropertyName = "sid", NullValueHandling = NullValueHandling.Ignore)]
        public string SID { get; set; }

        [JsonProperty(PropertyName = "customerHash", NullValueHandling = NullValueHandling.Ignore)]
        public string CustomerHash { get; set; }

        /// <summary>
        /// Bool members are never null, so NullValueHandling does not drop this or SystemUser. Both
        /// are always written, false included, and read as false when absent.
        /// </summary>
        [JsonProperty(PropertyName = "isCustomerWhitelabeled", NullValueHandling = NullValueHandling.Ignore)]
        public bool IsCustomerWhitelabeled { get; set; }

        [JsonProperty(PropertyName = "whitelabeledProductName", NullValueHandling = NullValueHandling.Ignore)]
        public string WhitelabeledProductName { get; set; }

        [JsonProperty(PropertyName = "systemUser", NullValueHandling = NullValueHandling.Ignore)]
        public bool SystemUser { get; set; }

        public bool RequiresTwoFactorAuth()
        {
            return false;
        }
    }

    /// <summary>
    /// Nested user record whose JSON names are upper-case with underscores, unlike the camelCase
    /// fields of its parent.
    /// </summary>
    public class AuthenticationResponseUser
    {
        [JsonProperty(PropertyName = "USER_ID", NullValueHandling = NullValueHandling.Ignore)]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "USER_NAME", NullValueHandling = NullValueHandling.Ignore)]
        public string UserName { get; set; }

        [JsonProperty(PropertyName = "USER_FULLNAME", NullValueHandling = NullValueHandling.Ignore)]
        public string FullName { get; set; }

        [JsonProperty(PropertyName = "USER_ROLE", NullValueHandling = NullValueHandling.Ignore)]
        public string Role { get; set; }
    }
}
