/*
 * Holds the "key" value of a type object and returns it from ToString.
 */
using System;
using Newtonsoft.Json;

namespace SellaLor.Model.Data
{
    public class DataSetType
    {
        [JsonProperty(PropertyName = "key")]
        public string DisplayType { get; set; }

        public override String ToString()
        {
            return DisplayType;
        }
    }
}
