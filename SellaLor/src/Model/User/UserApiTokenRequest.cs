/*
 * Internal payload holding just the name, owner id and expiry, a subset of UserApiToken's fields.
 */
using Newtonsoft.Json;

namespace SellaLor.Model.User
{
    internal class UserApiTokenRequest
    {
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "ownerId")]
        public long OwnerId { get; set; }

        [JsonProperty(PropertyName = "expires")]
        public long Expires { get; set; }
    }
}
