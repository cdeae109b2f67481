/*
 * Parses the reply to finalizing an upload: its ids and status, a size block and an indexing
 * block. All fields of the nested blocks are nullable. A key the reply leaves out or sends as null
 * comes back as null instead of 0 or false, so callers can tell an absent value from a real zero.
 */
using Newtonsoft.Json;

namespace SellaLor.Model.Data
{
    class FinalizeUploadResponse
    {
        [JsonProperty("dataSourceId")]
        public string DataSourceId { get; set; }

        [JsonProperty("uploadId")]
        public long UploadId { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("size")]
        public MultipartSize Size { get; set; }

        [JsonProperty("indexing")]
        public MultipartIndexResponse Indexing { get; set; }

        public class MultipartSize
        {
            [JsonProperty("rowCount")]
            public long? RowCount { get; set; }

            [JsonProperty("columnCount")]
            public long? ColumnCount { get; set; }

            [JsonProperty("numberOfBytes")]
            public long? NumberOfBytes { get; set; }

            [JsonProperty("partCount")]
            public long? PartCount { get; set; }
        }

        public class MultipartIndexResponse
        {
            [JsonProperty("requested")]
            public bool? Requested { get; set; }

            [JsonProperty("requestedOn")]
            public long? RequestedOn { get; set; }

            /// <summary>
            /// Kept as a string. IndexStatusResponse.IndexProgress reads a requestKey field with
            /// the same JSON name.
            /// </summary>
            [JsonProperty("requestKey")]
            public string RequestKey { get; set; }
        }
    }
}
