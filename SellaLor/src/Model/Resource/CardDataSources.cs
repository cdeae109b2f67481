using System.Collections.Generic;
using Newtonsoft.Json;

namespace SellaLor.Model.Resource
{
    /// <summary>
    /// A card with its data sources (/api/content/v1/cards?urns=…&amp;parts=datasources).
    /// </summary>
    public class CardDataSources
    {
        [JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore)]
        public long CardId { get; set; }

        [JsonProperty(PropertyName = "datasources", NullValueHandling = NullValueHandling.Ignore)]
        public List<CardDataSource> DataSources { get; set; }
    }

    public class CardDataSource
    {
        [JsonProperty(PropertyName = "dataSourceId", NullValueHandling = NullValueHandling.Ignore)]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "dataSourceName", NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }
    }

    /// <summary>
    /// A chart with its data sets (/api/content/v1/charts/{id}?parts=dataSource).
    /// </summary>
    public class CardWithDataset
    {
        [JsonProperty(PropertyName = "datasources", NullValueHandling = NullValueHandling.Ignore)]
        public List<CardDataSource> Datasources { get; set; }
    }
}
