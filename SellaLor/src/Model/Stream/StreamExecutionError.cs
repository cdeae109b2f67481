/*
 * One error reported for a stream execution, linked back to it by stream and execution IDs, with a
 * numeric code, a message, a category and string parameters.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using SellaLor.Model.Data;
using SellaLor.Utils;

namespace SellaLor.Model.Stream
{
    public class StreamExecutionError
    {
        /// <summary>
        /// Read and written as the category's member name, whereas AbortReason has no such
        /// converter on its category.
        /// </summary>
        [JsonProperty("category")]
        [JsonConverter(typeof(StringEnumConverter))]
        public ErrorCategories Category { get; set; }

        [JsonProperty("code")]
        public int Code { get; set; }

        [JsonProperty("executionId")]
        public long ExecutionID { get; set; }

        [JsonProperty("id")]
        public long? ID { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("parameters")]
        public Dictionary<string, string> Parameters { get; set; }

        [JsonProperty("streamId")]
        public long StreamID { get; set; }
    }
}
