/*
 * Maps one data version status JSON object onto public fields instead of properties. Newtonsoft
 * serializes public fields the same way, so the JSON key attributes still apply.
 */
using Newtonsoft.Json;

namespace SellaLor.Model.Data
{
    public class DataVersionStatus
    {
        [JsonProperty(PropertyName = "dataSourceId")]
        public string DatasourceId;

        [JsonProperty(PropertyName = "dataVersionId")]
        public long DataVersionId;

        [JsonProperty(PropertyName = "percentComplete")]
        public int PercentComplete;

        [JsonProperty(PropertyName = "dateCompleted")]
        public string DateCompleted;

        [JsonProperty(PropertyName = "statusCode")]
        public string StatusCode;

        [JsonProperty(PropertyName = "message")]
        public string Message;
    }
}
