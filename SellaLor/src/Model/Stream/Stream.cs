/*
 * Models a stream: the account and data provider it uses, its data source, schema and transport,
 * its scheduling settings, and its current, last and last successful executions. The created and
 * modified times are stored as nullable longs that Newtonsoft.Json reads and writes, and the
 * JsonIgnore DateTime properties convert them on access. These stored values are 1000 times
 * coarser than the unit DateTimeUnixTimestampHelpers works in, so every read multiplies by 1000
 * and every write divides by 1000.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SellaLor.Model.Data;
using SellaLor.Utils;

namespace SellaLor.Model.Stream
{
    public class Stream
    {
        [JsonProperty("account")]
        public Account Account { get; set; }

        [JsonProperty("advancedScheduleJson")]
        public string AdvancedScheduleJson { get; set; }

        [JsonProperty("configuration")]
        public List<string> Configuration { get; set; }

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
            get
            {
                // A missing or null "createdAt" reads as DateTime.MinValue, and the check also
                // keeps the (long) cast below from throwing on a null value.
                if (this.CreatedAtUtcExtended == null)
                {
                    return DateTime.MinValue;
                }

                // Example: a stored 1700 becomes 1700000 before conversion.
                return DateTimeUnixTimestampHelpers.FromUnixTimestampExtended((long)this.CreatedAtUtcExtended * 1000L);
            }

            set
            {
                // Integer division drops any remainder below 1000, so a helper value of 1234567 is
                // stored as 1234 and reads back as 1234000.
                this.CreatedAtUtcExtended = DateTimeUnixTimestampHelpers.ToUnixTimestampExtended(value) / 1000L;
            }
        }

        [JsonProperty("createdAt")]
        public long? CreatedAtUtcExtended { get; set; }

        [JsonProperty("createdBy")]
        public long CreatedBy { get; set; }

        [JsonProperty("currentExecution")]
        public StreamExecution CurrentExecution { get; set; }

        [JsonProperty("currentExecutionState")]
        public ExecutionStates CurrentExecutionState { get; set; }

        [JsonProperty("dataProvider")]
        public StreamDataProvider DataProvider { get; set; }

        [JsonProperty("dataSource")]
        public Datasource DataSource { get; set; }

        [JsonProperty("id")]
        public long ID { get; set; }

        [JsonProperty("lastExecution")]
        public StreamExecution LastExecution { get; set; }

        [JsonProperty("lastSuccessfulExecution")]
        public StreamExecution LastSuccessfulExecution { get; set; }

        [JsonIgnore]
        public DateTime ModifiedAtLocal
        {
            get
            {
                return this.ModifiedAtUtc.ToLocalTime();
            }
        }

        /// <summary>
        /// Mirrors CreatedAtUtc: null gives DateTime.MinValue, reads scale up by 1000 and writes
        /// divide by 1000.
        /// </summary>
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

        [JsonProperty("modifiedAt")]
        public long? ModifiedAtUtcExtended { get; set; }

        [JsonProperty("modifiedBy")]
        public long ModifiedBy { get; set; }

        [JsonProperty("scheduleExpression")]
        public string ScheduleExpression { get; set; }

        [JsonProperty("scheduleRetryCount")]
        public int ScheduleRetryCount { get; set; }

        [JsonProperty("scheduleRetryExpression")]
        public string ScheduleRetryExpression { get; set; }

        /// <summary>
        /// Unlike the audit times, the schedule start is deserialized straight into a nullable
        /// DateTime, so no scaling applies.
        /// </summary>
        [JsonProperty("scheduleStartDate")]
        public DateTime? ScheduleStartDate { get; set; }

        [JsonProperty("schemaDefinition")]
        public Schema SchemaDefinition { get; set; }

        [JsonProperty("transport")]
        public StreamTransport Transport { get; set; }

        /// <summary>
        /// StringEnumConverter makes this read and write as the enum member's name rather than its
        /// number.
        /// </summary>
        [JsonProperty("updateMethod")]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public UpdateMethods UpdateMethod { get; set; }

        [JsonProperty("valid")]
        public bool Valid { get; set; }
    }
}
