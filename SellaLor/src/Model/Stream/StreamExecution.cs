/*
 * Models one run of a stream: its state, phase, errors, retry data, run type and update method,
 * plus timestamps for creation, start, end and last change. As in Stream, each timestamp is a
 * nullable long scaled by 1000 against DateTimeUnixTimestampHelpers, and the JsonIgnore DateTime
 * views convert on every access. Most properties are marked to be dropped from the JSON when null
 * or default, so unset references and nullable values, along with zero IDs and counts, are left
 * out of the output.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using SellaLor.Model.Data;
using SellaLor.Utils;

namespace SellaLor.Model.Stream
{
    public class StreamExecution
    {
        [JsonProperty("containerManagerId", NullValueHandling = NullValueHandling.Ignore)]
        public string ContainerManagerID { get; set; }

        [JsonIgnore]
        public DateTime CreatedAtLocal
        {
            get
            {
                return this.CreatedAtUtc.ToLocalTime();
            }
        }

        [JsonIgnore]
        public DateTime CreatedAtUtc
        {
            // A null "createdAt" reads as DateTime.MinValue; otherwise the stored value is
            // multiplied by 1000 before conversion, so 1700 becomes 1700000.
            get
            {
                if (this.CreatedAtUtcExtended == null)
                {
                    return DateTime.MinValue;
                }

                return DateTimeUnixTimestampHelpers.FromUnixTimestampExtended((long)this.CreatedAtUtcExtended * 1000L);
            }

            // The setter divides by 1000 with integer division, so sub-unit precision is lost:
            // 1234567 is stored as 1234.
            set
            {
                this.CreatedAtUtcExtended = DateTimeUnixTimestampHelpers.ToUnixTimestampExtended(value) / 1000L;
            }
        }

        [JsonProperty("createdAt", NullValueHandling = NullValueHandling.Ignore)]
        public long? CreatedAtUtcExtended { get; set; }

        /// <summary>
        /// On reading, a JSON null is skipped and the enum keeps its default; on writing, that
        /// default member is omitted.
        /// </summary>
        [JsonProperty("currentState", NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public ExecutionStates CurrentState { get; set; }

        [JsonIgnore]
        public DateTime EndedAtLocal
        {
            get
            {
                return this.EndedAtUtc.ToLocalTime();
            }
        }

        /// <summary>
        /// An absent "endedAt" reads as DateTime.MinValue, so callers can compare against that
        /// value to detect it.
        /// </summary>
        [JsonIgnore]
        public DateTime EndedAtUtc
        {
            get
            {
                if (this.EndedAtUtcExtended == null)
                {
                    return DateTime.MinValue;
                }

                return DateTimeUnixTimestampHelpers.FromUnixTimestampExtended((long)this.EndedAtUtcExtended * 1000L);
            }

            set
            {
                this.EndedAtUtcExtended = DateTimeUnixTimestampHelpers.ToUnixTimestampExtended(value) / 1000L;
            }
        }

        [JsonProperty("endedAt", NullValueHandling = NullValueHandling.Ignore)]
        public long? EndedAtUtcExtended { get; set; }

        [JsonProperty("errors", NullValueHandling = NullValueHandling.Ignore)]
        public List<StreamExecutionError> Errors { get; set; }

        /// <summary>
        /// An ExecutionID of 0 is omitted when serializing, as are a RetryCount and StreamID of 0
        /// further down.
        /// </summary>
        [JsonProperty("executionId", NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long ExecutionID { get; set; }

        [JsonProperty("latestPhase", NullValueHandling = NullValueHandling.Ignore)]
        public StreamExecutionPhase ExecutionPhase { get; set; }

        /// <summary>
        /// Non-nullable, so NullValueHandling only matters when reading: a JSON null leaves Index
        /// false instead of failing conversion.
        /// </summary>
        [JsonProperty("index", NullValueHandling = NullValueHandling.Ignore)]
        public bool Index { get; set; }

        [JsonProperty("indexRequestKey", NullValueHandling = NullValueHandling.Ignore)]
        public decimal? IndexRequestKey { get; set; }

        [JsonIgnore]
        public DateTime ModifiedAtLocal
        {
            get
            {
                return this.ModifiedAtUtc.ToLocalTime();
            }
        }

        [JsonIgnore]
        public DateTime ModifiedAtUtc
        {
            get
            {
                if (this.ModifiedAtUtcExtended == null)
                {
                    return DateTime.MinValue;
                }

                return DateTimeUnixTimestampHelpers.FromUnixTimestampExtended((long)this.ModifiedAtUtcExtended * 1000L);
            }

            set
            {
                this.ModifiedAtUtcExtended = DateTimeUnixTimestampHelpers.ToUnixTimestampExtended(value) / 1000L;
            }
        }

        [JsonProperty("modifiedAt", NullValueHandling = NullValueHandling.Ignore)]
        public long? ModifiedAtUtcExtended { get; set; }

        [JsonProperty("retryCount", NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int RetryCount { get; set; }

        /// <summary>
        /// Nested instance of this same type, so each level is serialized with the same rules, and
        /// a null one is omitted.
        /// </summary>
        [JsonProperty("retryExecution", NullValueHandling = NullValueHandling.Ignore)]
        public StreamExecution RetryExecution { get; set; }

        /// <summary>
        /// Written as the member name via StringEnumConverter, and omitted entirely when it equals
        /// the enum's default value.
        /// </summary>
        [JsonProperty("runType", DefaultValueHandling = DefaultValueHandling.Ignore)]
        [JsonConverter(typeof(StringEnumConverter))]
        public RunTypes RunType { get; set; }

        [JsonIgnore]
        public DateTime StartedAtLocal
        {
            get
            {
                return this.StartedAtUtc.ToLocalTime();
            }
        }

        /// <summary>
        /// Start time follows the same null check and scaling, and StartedAtLocal derives from it
        /// on each read.
        /// </summary>
        [JsonIgnore]
        public DateTime StartedAtUtc
        {
            get
            {
                if (this.StartedAtUtcExtended == null)
                {
                    return DateTime.MinValue;
                }

                return DateTimeUnixTimestampHelpers.FromUnixTimestampExtended((long)this.StartedAtUtcExtended * 1000L);
            }

            set
            {
                this.StartedAtUtcExtended = DateTimeUnixTimestampHelpers.ToUnixTimestampExtended(value) / 1000L;
            }
        }

        [JsonProperty("startedAt", NullValueHandling = NullValueHandling.Ignore)]
        public long? StartedAtUtcExtended { get; set; }

        [JsonProperty("streamId", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long StreamID { get; set; }

        [JsonProperty("toe", NullValueHandling = NullValueHandling.Ignore)]
        public string TOE { get; set; }

        /// <summary>
        /// Carries no null or default handling of its own, unlike the properties above, and is
        /// written as a member name.
        /// </summary>
        [JsonProperty("updateMethod")]
        [JsonConverter(typeof(StringEnumConverter))]
        public UpdateMethods UpdateMethod { get; set; }

        /// <summary>
        /// Nullable like IndexRequestKey, so a missing value stays null and is dropped on output.
        /// </summary>
        [JsonProperty("uploadId", NullValueHandling = NullValueHandling.Ignore)]
        public long? UploadID { get; set; }
    }
}
