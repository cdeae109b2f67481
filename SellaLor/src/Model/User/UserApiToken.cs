/*
 * API token record in JSON form: its id, name, owner id, owner name and email, an expiry held as a
 * raw long, and the token string itself.
 */
using Newtonsoft.Json;

namespace SellaLor.Model.User
{
    public class UserApiToken
    {
        [JsonProperty(PropertyName = "id")]
        public long Id { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "ownerId")]
        public long OwnerId { get; set; }

        [JsonProperty(PropertyName = "ownerName")]
        public string OwnerName { get; set; }

        [JsonProperty(PropertyName = "ownerEmail")]
        public string OwnerEmail { get; set; }

        /// <summary>
        /// No DateTime view is provided, so callers handle the long directly.
        /// </summary>
        [JsonProperty(PropertyName = "expires")]
        public long Expires { get; set; }

        [JsonProperty(PropertyName = "token")]
        public string Token { get; set; }
    }
}
