/*
 * List of job executions as read from JSON, with a metadata block that carries totalResults next
 * to the results array.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SellaLor.Model.Agent
{
    public class AgentJobExecution
    {
        [JsonProperty(PropertyName = "metadata")]
        public Metadata MeataData { get; set; }

        [JsonProperty(PropertyName = "results")]
        public List<Execution> Executions { get; set; }

        public class Metadata
        {
            [JsonProperty(PropertyName = "totalResults")]
            public int TotalResults { get; set; }
        }

        /// <summary>
        /// Unlike AgentExecution, RowCount here is int rather than long, and there is no error
        /// list.
        /// </summary>
        public class Execution
        {
            [JsonProperty(PropertyName = "executionId")]
            public int ExecutionId { get; set; }

            [JsonProperty(PropertyName = "dataSourceId")]
            public string DataSourceId { get; set; }

            [JsonProperty(PropertyName = "startTime")]
            public long StartTime { get; set; }

            [JsonProperty(PropertyName = "duration")]
            public int Duration { get; set; }

            [JsonProperty(PropertyName = "rowCount")]
            public int RowCount { get; set; }

            [JsonProperty(PropertyName = "successful")]
            public bool Successful { get; set; }
        }
    }
}
