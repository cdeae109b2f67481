/*
 * Describes a data source by id, name and type, along with its columns. Filters lists it next to
 * the filters that refer to it through their DataSourceId.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace SellaLor.Model.Resource
{
    public class DataSource
    {
        public DataSource()
        {
            // Starts empty so columns can be added without a null check. A JSON null for columns
            // is ignored and leaves this list in place.
            ColumnList = new List<Column>();
        }

        [JsonProperty(PropertyName = "columns", NullValueHandling = NullValueHandling.Ignore)]
        public List<Column> ColumnList { get; set; }

        [JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore)]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "name", NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "type", NullValueHandling = NullValueHandling.Ignore)]
        public string Type { get; set; }
    }
}
