/*
 * Reads the id of a newly created data source from the nested dataSource.dataSourceId value of a
 * create response.
 */
using SellaLor.Utils;
using Newtonsoft.Json;

namespace SellaLor.Model.Data
{
    internal class DatasourceCreateResponse
    {
        public class DatasourceId
        {
            [JsonProperty(PropertyName = "dataSourceId")]
            public string Id { get; set; }
        }

        [JsonProperty(PropertyName = "dataSource")]
        public DatasourceId Datasource { get; set; }

    }
}
