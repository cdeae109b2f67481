/*
 * Agent job as read from JSON. It pairs writable settings (name, schedule, config type and config
 * text) with timestamps whose setters are protected. Newtonsoft can still fill those setters
 * because each carries a JsonProperty attribute, so the values arrive on deserialization while
 * outside code cannot change them. Each timestamp has JsonIgnore views that are computed on every
 * read: UTC through DateTimeUnixTimestampHelpers, local by calling ToLocalTime on that UTC result,
 * and a standard form through TimeZoneHelper.
 */
using System;
using SellaLor.Utils;
using Newtonsoft.Json;

namespace SellaLor.Model.Agent
{
    public class AgentJob
    {
        [JsonProperty(PropertyName = "agentId")]
        public long AgentId { get; set; }

        [JsonProperty(PropertyName = "configType")]
        public string ConfigType { get; set; }

        [JsonProperty(PropertyName = "created")]
        public long Created { get; protected set; }
        /// <summary>
        /// Expression-bodied, so it is recomputed from Created on each access rather than stored.
        /// </summary>
        [JsonIgnore]
        public DateTime CreatedDateTimeLocal => SellaLor.Utils.DateTimeUnixTimestampHelpers.FromUnixTimestampExtended(Created).ToLocalTime();
        [JsonIgnore]
        public DateTime CreatedDateTimeLocalStandard => SellaLor.Utils.TimeZoneHelper.ToStandardTimeZoneFromUnixTimestamp(Created);

        [JsonIgnore]
        public DateTime CreatedDateTimeUtc => SellaLor.Utils.DateTimeUnixTimestampHelpers.FromUnixTimestampExtended(Created);

        /// <summary>
        /// Marked obsolete, so any use in code raises a compiler warning. It stays in the JSON
        /// mapping and is still written on serialization, as null when unset.
        /// </summary>
        [JsonProperty(PropertyName = "executionTimeout")]
        [Obsolete("This value doesn't get saved to the cloud, use DataSource.ExecutionLimit instead.")]
        public long? ExecutionTimeout { get; set; }

        [JsonProperty(PropertyName = "id")]
        public long Id { get; set; }

        [JsonProperty(PropertyName = "config")]
        public string JobConfig { get; set; }

        /// <summary>
        /// Nullable timestamp: when the JSON field is missing or null, LastRun stays null and each
        /// view below returns null instead of converting.
        /// </summary>
        [JsonProperty(PropertyName = "lastRun")]
        public long? LastRun { get; protected set; }
        [JsonIgnore]
        public DateTime? LastRunDateTimeLocal => LastRun.HasValue ? DateTimeUnixTimestampHelpers.FromUnixTimestampExtended(LastRun.Value).ToLocalTime() : (DateTime?)null;
        [JsonIgnore]
        public DateTime? LastRunDateTimeLocalStandard => LastRun.HasValue ? TimeZoneHelper.ToStandardTimeZoneFromUnixTimestamp(LastRun.Value) : (DateTime?)null;
        [JsonIgnore]
        public DateTime? LastRunDateTimeUtc => LastRun.HasValue ? DateTimeUnixTimestampHelpers.FromUnixTimestampExtended(LastRun.Value) : (DateTime?)null;


        /// <summary>
        /// Follows the same null rule as LastRun but is independent of it, so either can be set
        /// while the other is null.
        /// </summary>
        [JsonProperty(PropertyName = "lastSuccessfulRun")]
        public long? LastSuccessfulRun { get; protected set; }
        [JsonIgnore]
        public DateTime? LastSuccessfulRunTimeLocal => LastSuccessfulRun.HasValue ? DateTimeUnixTimestampHelpers.FromUnixTimestampExtended(LastSuccessfulRun.Value).ToLocalTime(): (DateTime?)null;
        [JsonIgnore]
        public DateTime? LastSuccessfulRunTimeLocalStandard => LastSuccessfulRun.HasValue ? TimeZoneHelper.ToStandardTimeZoneFromUnixTimestamp(LastSuccessfulRun.Value) : (DateTime?)null;
        [JsonIgnore]
        public DateTime? LastSuccessfulRunTimeUtc => LastSuccessfulRun.HasValue ? DateTimeUnixTimestampHelpers.FromUnixTimestampExtended(LastSuccessfulRun.Value) : (DateTime?)null;

        /// <summary>
        /// Unlike the run timestamps, Created and Modified are not nullable, so a missing field
        /// yields 0 and the views convert that 0 instead of returning null.
        /// </summary>
        [JsonProperty(PropertyName = "modified")]
        public long Modified { get; protected set; }
        [JsonIgnore]
        public DateTime ModifiedDateTimeLocal => DateTimeUnixTimestampHelpers.FromUnixTimestampExtended(Modified).ToLocalTime();
        [JsonIgnore]
        public DateTime ModifiedDateTimeLocalStandard => TimeZoneHelper.ToStandardTimeZoneFromUnixTimestamp(Modified);
        [JsonIgnore]
        public DateTime ModifiedDateTimeUtc => DateTimeUnixTimestampHelpers.FromUnixTimestampExtended(Modified);

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "nextRun")]
        public long? NextRun { get; protected set; }
        [JsonIgnore]
        public DateTime? NextRunDateTimeLocal => NextRun.HasValue ? DateTimeUnixTimestampHelpers.FromUnixTimestampExtended(NextRun.Value).ToLocalTime() : (DateTime?)null;
        [JsonIgnore]
        public DateTime? NextRunDateTimeLocalStandard => NextRun.HasValue ? TimeZoneHelper.ToStandardTimeZoneFromUnixTimestamp(NextRun.Value) : (DateTime?)null;
        [JsonIgnore]
        public DateTime? NextRunDateTimeUtc => NextRun.HasValue ? DateTimeUnixTimestampHelpers.FromUnixTimestampExtended(NextRun.Value) : (DateTime?)null;


        /// <summary>
        /// Kept as a plain string; this class does not parse or check it.
        /// </summary>
        [JsonProperty(PropertyName = "schedule")]
        public string Schedule { get; set; }
    }
}
