using Newtonsoft.Json;

namespace SellaLor.Model.Resource
{
    /// <summary>
    /// Domoapp entity for the metadata section of a publication group
    /// </summary>
    public class Domoapp
    {
        /// <summary>
        /// Only the id is mapped; other members of the JSON object are dropped on deserialization.
        /// </summary>
        [JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore)]
        public string Id { get; set; }
    }

}
