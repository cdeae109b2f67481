using Newtonsoft.Json;
using System;

namespace SellaLor.Model.Resource
{
    /// <summary>
    /// Column metadata. The flags are nullable bools, so a missing flag stays null instead of
    /// reading as false.
    /// </summary>
    public class Column
    {
        /// <summary>
        /// Column name
        /// </summary>
        [JsonProperty(PropertyName = "name", NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }

        /// <summary>
        /// Column type
        /// </summary>
        [JsonProperty(PropertyName = "type", NullValueHandling = NullValueHandling.Ignore)]
        public string Type { get; set; }

        /// <summary>
        /// If the column is a calculation
        /// </summary>
        [JsonProperty(PropertyName = "isCalculation", NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsCalculation { get; set; }

        /// <summary>
        /// If the column is aggregatable data
        /// </summary>
        [JsonProperty(PropertyName = "isAggregatable", NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsAggregatable { get; set; }
    }
}
