/*
 * Reply to starting an upload: the data source id, the numeric upload id and an optional
 * requested-as-of value.
 */
using Newtonsoft.Json;

namespace SellaLor.Model.Data
{
    class InitUploadResponse
    {
        [JsonProperty("dataSourceId")]
        public string DataSourceId { get; set; }

        [JsonProperty("uploadId")]
        public long UploadId { get; set; }

        /// <summary>
        /// Nullable, so a missing key reads as null instead of 0.
        /// </summary>
        [JsonProperty("requestedAsOf")]
        public long? RequestedAsOf { get; set; }
    }
}
