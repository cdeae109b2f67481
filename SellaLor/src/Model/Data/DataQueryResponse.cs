/*
 * Receives the result of a data query. Rows arrive as a list of lists of dynamic values, alongside
 * a list of column names and a list of per-column type details. RowCount is read as a long and
 * ColumnCount as an int, and Fromcache is kept as the string received. DataSet is filled from the
 * "datasource" key.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace SellaLor.Model.Data
{
    public class DataQueryResponse
    {
        [JsonProperty(PropertyName = "datasource")]
        public string DataSet { get; set; }
        [JsonProperty(PropertyName = "queryUrl")]
        public string QueryUrl { get; set; }
        [JsonProperty(PropertyName = "columns")]
        public List<string> Columns { get; set; }
        [JsonProperty(PropertyName = "metadata")]
        public List<DataSetMetadata> Metadata { get; set; }
        [JsonProperty(PropertyName = "fromcache")]
        public string Fromcache { get; set; }
        /// <summary>
        /// Each inner list is one row. The values are dynamic, so their runtime types depend on how
        /// Newtonsoft.Json reads each JSON token.
        /// </summary>
        [JsonProperty(PropertyName = "rows")]
        public List<List<dynamic>> Data { get; set; }
        [JsonProperty(PropertyName = "numRows")]
        public long RowCount { get; set; } // int64
        [JsonProperty(PropertyName = "numColumns")]
        public int ColumnCount { get; set; }

        public class DataSetMetadata
        {
            [JsonProperty(PropertyName = "type")]
            public string Type { get; set; }
            [JsonProperty(PropertyName = "maxLength")]
            public int MaxLength { get; set; }
            [JsonProperty(PropertyName = "minLength")]
            public int MinLength { get; set; }
        }
    }
}
