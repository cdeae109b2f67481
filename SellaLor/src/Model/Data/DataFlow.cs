/*
 * Maps a data flow record from JSON and, separately, one run of a flow, using the service's member
 * names. DataFlow has no Execution property, so the nested type is deserialized on its own as
 * DataFlow.Execution. Created, Modified, BeginTime and EndTime stay raw longs with no conversion.
 */
using Newtonsoft.Json;

namespace SellaLor.Model.Data
{
    public class DataFlow
    {
        [JsonProperty(PropertyName = "id")]
        public long Id { get; set; }

        [JsonProperty(PropertyName = "responsibleUserId")]
        public long ResponsibleUserId { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "dapDataFlowId")]
        public string DapDataFlowId { get; set; }

        /// <summary>
        /// Kept as a string, so any run state text is accepted as is.
        /// </summary>
        [JsonProperty(PropertyName = "runState")]
        public string RunState { get; set; }

        [JsonProperty(PropertyName = "created")]
        public long Created { get; set; }

        [JsonProperty(PropertyName = "modified")]
        public long Modified { get; set; }
        
        /// <summary>
        /// Shares no state with an enclosing DataFlow and is created independently of it.
        /// </summary>
        public class Execution
        {
            [JsonProperty(PropertyName = "id")]
            public long Id { get; set; }

            [JsonProperty(PropertyName = "onboardFlowId")]
            public long OnboardFlowId { get; set; }

            [JsonProperty(PropertyName = "dapDataFlowExecutionId")]
            public long DapDataFlowExecutionId { get; set; }

            [JsonProperty(PropertyName = "beginTime")]
            public long BeginTime { get; set; }

            [JsonProperty(PropertyName = "endTime")]
            public long EndTime { get; set; }

            [JsonProperty(PropertyName = "dataFlowVersion")]
            public long DataFlowVersion { get; set; }

            [JsonProperty(PropertyName = "state")]
            public string State { get; set; }
        }
    }


}
