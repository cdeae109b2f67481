/*
 * Describes one saved version of a data flow from JSON: its ids, author, counts, version number
 * and description. The timestamp is stored as a long for serialization. A JsonIgnore DateTime view
 * converts it through DateTimeUnixTimestampHelpers on get and set, and a read-only view gives
 * local time.
 */
using Newtonsoft.Json;
using System;
using SellaLor.Utils;

namespace SellaLor.Model.DataFlow
{
    public class OnboardFlowVersion
    {
        [JsonProperty(PropertyName = "id")]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "onboardFlowId")]
        public int DataFlowId { get; set; }

        [JsonProperty(PropertyName = "timeStamp")]
        public long Timestamp { get; set; }

        [JsonProperty(PropertyName = "authorId")]
        public int AuthorId { get; set; }

        [JsonProperty(PropertyName = "numInputs")]
        public int NumberOfInputs { get; set; }

        [JsonProperty(PropertyName = "numOutputs")]
        public int NumberOfOutputs { get; set; }

        [JsonProperty(PropertyName = "executionCount")]
        public int ExecutionCount { get; set; }

        [JsonProperty(PropertyName = "executionSuccessCount")]
        public int ExecutionSuccessCount { get; set; }

        [JsonProperty(PropertyName = "versionNumber")]
        public int VersionNumber { get; set; }

        /// <summary>
        /// Has no null handling setting, so a null description is written out as JSON null.
        /// </summary>
        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        [JsonIgnore]
        public DateTime TimestampUtc
        {
            get { return DateTimeUnixTimestampHelpers.FromUnixTimestampExtended(Timestamp); }
            set { Timestamp = DateTimeUnixTimestampHelpers.ToUnixTimestampExtended(value); }
        }

        [JsonIgnore]
        public DateTime TimestampLocal
        {
            // Recomputed from TimestampUtc on every read, with no stored copy.
            get { return this.TimestampUtc.ToLocalTime(); }
        }
    }
}
