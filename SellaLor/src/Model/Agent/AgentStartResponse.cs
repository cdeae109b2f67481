/*
 * Reply body that holds the jobs list as AgentJob records.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SellaLor.Model.Agent
{
    internal class AgentStartResponse
    {
        [JsonProperty(PropertyName = "jobs")]
        public List<AgentJob> Jobs { get; set; }
    }
}
