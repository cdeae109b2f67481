/*
 * Holds one filter condition: a data source id, a column, an operand and a list of values.
 * AddValue is a guarded way to append to that list.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SellaLor.Model.Resource
{
    public class Filter
    {
        public Filter()
        {
            Values = new List<string>();
        }

        [JsonProperty(PropertyName = "dataSourceId", NullValueHandling = NullValueHandling.Ignore)]
        public string DataSourceId { get; set; }

        [JsonProperty(PropertyName = "column", NullValueHandling = NullValueHandling.Ignore)]
        public string Column { get; set; }

        [JsonProperty(PropertyName = "operand", NullValueHandling = NullValueHandling.Ignore)]
        public string Operand { get; set; }

        [JsonProperty(PropertyName = "values", NullValueHandling = NullValueHandling.Ignore)]
        public List<string> Values { get; set; }

        public void AddValue(string value)
        {
            // Skips null and "" but not whitespace or duplicates. For example, AddValue("") leaves
            // Count unchanged, while AddValue(" ") adds an entry. Values must not have been set to
            // null before this call.
            if (!string.IsNullOrEmpty(value))
                Values.Add(value);
        }
    }
}
