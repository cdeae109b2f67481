/*
 * Outgoing body for creating or updating an agent: the writable subset of Agent's fields under the
 * same JSON names, with id, timestamps and the DSN and driver lists left out.
 */
using Newtonsoft.Json;

namespace SellaLor.Model.Agent
{
    internal class AgentCreateOrUpdateRequest
    {
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "ownerId")]
        public long OwnerId { get; set; }

        [JsonProperty(PropertyName = "ipAddress")]
        public string IPAddress { get; set; }

        [JsonProperty(PropertyName = "localAccount")]
        public string LocalAccount { get; set; }

        [JsonProperty(PropertyName = "publicKey")]
        public string PublicKey { get; set; }
    }
}
