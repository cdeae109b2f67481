/*
 * Typed schedule given as a kind plus a value string.
 */
using Newtonsoft.Json;

namespace SellaLor.Model.Agent
{
    public class AgentJobSchedule
    {
        /// <summary>
        /// No StringEnumConverter here, so Newtonsoft writes the enum as its number: Cron is 0,
        /// Interval is 1.
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        public AgentJobScheduleType Type { get; set; }

        [JsonProperty(PropertyName = "value")]
        public string Value { get; set; }

        public enum AgentJobScheduleType
        {
            Cron,
            Interval
        }
    }
}
