/*
 * Internal payload with a stream's data provider, data source, schema and transport; the data
 * source uses DatasourceV3 rather than the Datasource type that Stream holds.
 */
using Newtonsoft.Json;
using SellaLor.Model.Data;

namespace SellaLor.Model.Stream
{
    internal class StreamCreateOrUpdate
    {
        [JsonProperty("dataProvider")]
        public StreamDataProvider DataProvider { get; set; }

        [JsonProperty("dataSource")]
        public DatasourceV3 DataSource { get; set; }

        [JsonProperty("schemaDefinition")]
        public Schema SchemaDefinition { get; set; }

        [JsonProperty("transport")]
        public StreamTransport Transport { get; set; }
    }
}
