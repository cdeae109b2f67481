/*
 * Start request listing DSNs and drivers. A null list is left out of the JSON entirely, while an
 * empty list is sent as [].
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SellaLor.Model.Agent
{
    internal class AgentStartRequest
    {
        [JsonProperty(PropertyName = "dsnCollection", NullValueHandling = (NullValueHandling.Ignore))]
        public List<string> DSNs { get; set; }

        [JsonProperty(PropertyName = "driverCollection", NullValueHandling = (NullValueHandling.Ignore))]
        public List<string> Drivers { get; set; }
    }
}
