/*
 * Groups filters with the data sources they point at through each Filter's DataSourceId. Both
 * lists start empty, and a JSON null for either one leaves it empty.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace SellaLor.Model.Resource
{
    public class Filters
    {
        public Filters()
        {
            FilterList = new List<Filter>();
            DataSourceList = new List<DataSource>(); 
        }

        [JsonProperty(PropertyName = "filters", NullValueHandling = NullValueHandling.Ignore)]
        public List<Filter> FilterList { get; set; }

        [JsonProperty(PropertyName = "dataSources", NullValueHandling = NullValueHandling.Ignore)]
        public List<DataSource> DataSourceList { get; set; }
    }
}
