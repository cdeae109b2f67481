/*
 * Unwraps a JSON body that holds its Schema object under the "schema" key.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace SellaLor.Model.Data
{
    public class SchemaWrapper
    {
        [JsonProperty(PropertyName = "schema")]
        public Schema Schema { get; set; }
    }
}
