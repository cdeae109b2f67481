/*
 * Holds the updatable name, provider type and description of a data source under the JSON keys
 * dataSourceName, dataProviderType and dataSourceDescription. Any of them left null is omitted
 * when serialized.
 */
using Newtonsoft.Json;

namespace SellaLor.Model.Data
{
    public class DataSetUpdateProperties
    {
        [JsonProperty(PropertyName = "dataSourceName", NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "dataProviderType", NullValueHandling = NullValueHandling.Ignore)]
        public string DataProviderType { get; set; }

        [JsonProperty(PropertyName = "dataSourceDescription", NullValueHandling = NullValueHandling.Ignore)]
        public string Description { get; set; }       
    }
}
