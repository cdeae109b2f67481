/*
 * Label and value pair; the key "Label" is capitalized, yet Newtonsoft's case-insensitive fallback
 * still matches "label" on read.
 */
using Newtonsoft.Json;

namespace SellaLor.Model.Resource
{
    /// <summary>
    /// Summary entity
    /// </summary>
    public class Summary
    {

        [JsonProperty(PropertyName = "Label", NullValueHandling = NullValueHandling.Ignore)]
        public string Label { get; set; }

        [JsonProperty(PropertyName = "value", NullValueHandling = NullValueHandling.Ignore)]
        public string Value { get; set; }
    }
}
