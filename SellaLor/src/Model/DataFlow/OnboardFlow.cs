/*
 * Describes one data flow as received in JSON: its identity, run state, counts and flags, its
 * current version, its last execution and its input and output lists. Created and modified times
 * are kept as long values for serialization. JsonIgnore DateTime properties convert them through
 * DateTimeUnixTimestampHelpers on each access and write back through the same helper, so the long
 * fields remain the only stored value.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using SellaLor.Utils;

namespace SellaLor.Model.DataFlow
{
    public class OnboardFlow
    {
        [JsonProperty(PropertyName = "id")]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Of the string properties, only this one is left out when null on write.
        /// </summary>
        [JsonProperty(PropertyName = "description", NullValueHandling = NullValueHandling.Ignore)]
        public string Description { get; set; }

        [JsonProperty(PropertyName = "databaseType")]
        public string DatabaseType { get; set; }

        [JsonProperty(PropertyName = "dapDataFlowId")]
        public string DapDataFlowId { get; set; }

        [JsonProperty(PropertyName = "documentVersion")]
        public int DocumentVersion { get; set; }

        [JsonProperty(PropertyName = "responsibleUserId")]
        public int ResponsibleUserId { get; set; }

        [JsonProperty(PropertyName = "runState")]
        public string RunState { get; set; }

        /// <summary>
        /// The nested objects and lists marked Ignore are left out when null on write, and a JSON
        /// null leaves them at their current value. Callers must therefore handle a null
        /// OnboardFlowVersion, LastExecution, Inputs or Outputs.
        /// </summary>
        [JsonProperty(PropertyName = "onboardFlowVersion", NullValueHandling = NullValueHandling.Ignore)]
        public OnboardFlowVersion OnboardFlowVersion { get; set; }

        [JsonProperty(PropertyName = "lastExecution", NullValueHandling = NullValueHandling.Ignore)]
        public LastExecution LastExecution { get; set; }

        [JsonProperty(PropertyName = "created")]
        public long CreatedTime { get; set; }

        [JsonProperty(PropertyName = "modified")]
        public long ModifiedTime { get; set; }

        /// <summary>
        /// These counts come straight from the JSON and are not computed from Inputs or Outputs.
        /// Those lists may be null while the counts are set.
        /// </summary>
        [JsonProperty(PropertyName = "numInputs")]
        public int NumberOfInputs { get; set; }

        [JsonProperty(PropertyName = "numOutputs")]
        public int NumberOfOutputs { get; set; }

        [JsonProperty(PropertyName = "inputs", NullValueHandling = NullValueHandling.Ignore)]
        public List<Input> Inputs { get; set; }

        [JsonProperty(PropertyName = "outputs", NullValueHandling = NullValueHandling.Ignore)]
        public List<Output> Outputs { get; set; }

        [JsonProperty(PropertyName = "executionCount")]
        public int ExecutionCount { get; set; }

        [JsonProperty(PropertyName = "executionSuccessCount")]
        public int ExecutionSuccessCount { get; set; }

        [JsonProperty(PropertyName = "hydrationState")]
        public string HydrationState { get; set; }

        [JsonProperty(PropertyName = "enabled")]
        public bool Enabled { get; set; }

        [JsonProperty(PropertyName = "editable")]
        public bool Editable { get; set; }

        [JsonProperty(PropertyName = "draft")]
        public bool Draft { get; set; }

        [JsonProperty(PropertyName = "restricted")]
        public bool Restricted { get; set; }

        [JsonIgnore]
        public DateTime CreatedTimeUtc
        {
            get { return DateTimeUnixTimestampHelpers.FromUnixTimestampExtended(CreatedTime); }
            set { CreatedTime = DateTimeUnixTimestampHelpers.ToUnixTimestampExtended(value); }
        }

        [JsonIgnore]
        public DateTime CreatedTimeLocal
        {
            // Has no setter. It is derived from CreatedTimeUtc with ToLocalTime on each read, and
            // ModifiedTimeLocal works the same way.
            get { return this.CreatedTimeUtc.ToLocalTime(); }
        }

        [JsonIgnore]
        public DateTime ModifiedTimeUtc
        {
            get { return DateTimeUnixTimestampHelpers.FromUnixTimestampExtended(ModifiedTime); }
            set { ModifiedTime = DateTimeUnixTimestampHelpers.ToUnixTimestampExtended(value); }
        }

        [JsonIgnore]
        public DateTime ModifiedTimeLocal
        {
            get { return this.ModifiedTimeUtc.ToLocalTime(); }
        }
    }
}
