/*
 * Request bodies for data source calls. AbortUploadRequest carries a message, and
 * DatasourceCreateRequest sends a name, type, description and schema under their JSON keys.
 */
using SellaLor.Utils;
using Newtonsoft.Json;
using System;

namespace SellaLor.Model.Data
{
    internal class AbortUploadRequest
    {
        [JsonProperty(PropertyName = "message")]
        public string Message { get; set; }
    }

    /// <summary>
    /// No null handling is set, so unset fields are written as null.
    /// </summary>
    internal class DatasourceCreateRequest
    {
        [JsonProperty(PropertyName = "dataSourceName")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "dataSourceType")]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "dataSourceDescription")]
        public string Description { get; set; }

        [JsonProperty(PropertyName = "schema")]
        public Schema  Schema { get; set; }
    }

}
