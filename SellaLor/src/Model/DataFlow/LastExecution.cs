/*
 * Describes the latest run of a data flow as received in JSON. Begin, end and last-updated times
 * are stored as long values, and only these longs are serialized. Each has a JsonIgnore DateTime
 * view that converts through DateTimeUnixTimestampHelpers on every get and writes back through the
 * same helper on set, so the long remains the single store. The Local views only apply ToLocalTime
 * to the Utc views and have no setter.
 */
using SellaLor.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace SellaLor.Model.DataFlow
{
    public class LastExecution
    {
        [JsonProperty(PropertyName = "id")]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "onboardFlowId")]
        public int DataFlowId { get; set; }

        [JsonProperty(PropertyName = "previewRows")]
        public int PreviewRows { get; set; }

        [JsonProperty(PropertyName = "dapDataFlowExecutionId")]
        public string DapDataFlowExecutionId { get; set; }

        [JsonProperty(PropertyName = "beginTime")]
        public long BeginTime { get; set; }

        [JsonProperty(PropertyName = "endTime")]
        public long EndTime { get; set; }

        [JsonProperty(PropertyName = "lastUpdated")]
        public long LastUpdatedTime { get; set; }

        [JsonProperty(PropertyName = "failed")]
        public bool Failed { get; set; }

        [JsonProperty(PropertyName = "state")]
        public string State { get; set; }

        [JsonProperty(PropertyName = "dataFlowVersion")]
        public int DataFlowVersion { get; set; }

        /// <summary>
        /// Skipped on write when it is null, and a JSON null leaves the list as it was.
        /// </summary>
        [JsonProperty(PropertyName = "errors", NullValueHandling = NullValueHandling.Ignore)]
        public List<Error> Errors { get; set; }

        [JsonIgnore]
        public DateTime BeginTimeUtc
        {
            get { return DateTimeUnixTimestampHelpers.FromUnixTimestampExtended(BeginTime); }
            set { BeginTime = DateTimeUnixTimestampHelpers.ToUnixTimestampExtended(value); }
        }

        [JsonIgnore]
        public DateTime BeginTimeLocal
        {
            // Computed from BeginTimeUtc on every read. EndTimeLocal and LastUpdatedTimeLocal
            // follow the same pattern.
            get { return this.BeginTimeUtc.ToLocalTime(); }
        }

        [JsonIgnore]
        public DateTime EndTimeUtc
        {
            get { return DateTimeUnixTimestampHelpers.FromUnixTimestampExtended(EndTime); }
            set { EndTime = DateTimeUnixTimestampHelpers.ToUnixTimestampExtended(value); }
        }

        [JsonIgnore]
        public DateTime EndTimeLocal
        {
            get { return this.EndTimeUtc.ToLocalTime(); }
        }

        [JsonIgnore]
        public DateTime LastUpdatedTimeUtc
        {
            get { return DateTimeUnixTimestampHelpers.FromUnixTimestampExtended(LastUpdatedTime); }
            set { LastUpdatedTime = DateTimeUnixTimestampHelpers.ToUnixTimestampExtended(value); }
        }

        [JsonIgnore]
        public DateTime LastUpdatedTimeLocal
        {
            get { return this.LastUpdatedTimeUtc.ToLocalTime(); }
        }
    }
}
