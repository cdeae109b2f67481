/*
 * Parses the indexing status of a data source. It has a progress block (request key, status,
 * numeric progress, message and last-update time) and a detail block with row and column counts.
 * Unlike FinalizeUploadResponse, these fields are not nullable, so a missing key leaves 0 or null
 * defaults.
 */
using System;
using Newtonsoft.Json;

namespace SellaLor.Model.Data
{
    public class IndexStatusResponse
    {
        [JsonProperty(PropertyName = "dataSourceId")]
        public string DatasourceId { get; set; }

        [JsonProperty(PropertyName = "progress")]
        public IndexProgress Progress { get; set; }

        [JsonProperty(PropertyName = "detail")]
        public IndexDetail Detail { get; set; }

        public class IndexProgress
        {
            [JsonProperty(PropertyName = "requestKey")]
            public string RequestKey { get; set; }

            [JsonProperty(PropertyName = "status")]
            public string Status { get; set; }

            /// <summary>
            /// This field is also named progress, like the object that contains it, so from the
            /// outer class it is read as Progress.Progress.
            /// </summary>
            [JsonProperty(PropertyName = "progress")]
            public int Progress { get; set; }

            [JsonProperty(PropertyName = "message")]
            public string Message { get; set; }

            [JsonProperty(PropertyName = "lastUpdate")]
            public long LastUpdate { get; set; }
        }

        public class IndexDetail
        {
            [JsonProperty(PropertyName = "rowCount")]
            public long RowCount { get; set; }

            [JsonProperty(PropertyName = "columnCount")]
            public long ColumnCount { get; set; }
        }
    }
}
