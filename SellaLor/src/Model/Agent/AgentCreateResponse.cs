/*
 * Response body that carries only the id field of an agent create call.
 */
using Newtonsoft.Json;

namespace SellaLor.Model.Agent
{
    internal class AgentCreateResponse
    {
        [JsonProperty(PropertyName = "id")]
        public long Id { get; set; }
    }
}
