/*
 * Parses a page of data sources: the dataSources array plus a _metaData object. That object
 * carries the total count and the limit and offset of the page.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace SellaLor.Model.Data 
{
    public class DatasourceCollection
    {
        [JsonProperty(PropertyName = "dataSources")]
        public List<Datasource> DataSources { get; set; }

        /// <summary>
        /// The JSON key starts with an underscore, so it needs this attribute to match the
        /// property.
        /// </summary>
        [JsonProperty(PropertyName = "_metaData")]
        public DatasourceListMetadata Metadata { get; set; }

        public class DatasourceListMetadata
        {
            [JsonProperty(PropertyName = "totalCount")]
            public int TotalDatasourceCount { get; set; }

            [JsonProperty(PropertyName = "limit")]
            public int Limit { get; set; }

            [JsonProperty(PropertyName = "offset")]
            public int Offset { get; set; }
        }
    }
}
