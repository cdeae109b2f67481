/*
 * Describes one version of a data source as returned in JSON: its ids, status text, duration, size
 * and row count.
 */
using Newtonsoft.Json;

namespace SellaLor.Model.Data
{
    public class DatasourceVersion
    {
        [JsonProperty("dataSourceId")]
        public string DatasourceId { get; set; }

        [JsonProperty("schemaId")]
        public long SchemaId { get; set; }

        [JsonProperty("dataVersionId")]
        public long DataVersionId { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("statusMessage")]
        public string StatusMessage { get; set; }

        /// <summary>
        /// Both datetime fields keep the raw strings from the JSON. Nothing here parses them, so
        /// any caller that needs dates must parse them itself.
        /// </summary>
        [JsonProperty("datetimeRecorded")]
        public string Recorded { get; set; }

        [JsonProperty("datetimeUploadCompleted")]
        public string UploadCompleted { get; set; }

        [JsonProperty("runDurationSeconds")]
        public long RunDurationSeconds { get; set; }

        /// <summary>
        /// Bound to the sizeBytes key, so the value is a byte count despite the shorter property
        /// name.
        /// </summary>
        [JsonProperty("sizeBytes")]
        public long Size { get; set; }

        [JsonProperty("rowCount")]
        public long RowCount { get; set; }
    }
}
