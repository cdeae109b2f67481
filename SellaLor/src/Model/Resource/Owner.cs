using Newtonsoft.Json;

namespace SellaLor.Model.Resource
{
    /// <summary>
    /// Domoapp owner class for group metadata
    /// </summary>
    public class Owner
    {
        /// <summary>
        /// Only the display name is mapped; it is left out of the JSON when null.
        /// </summary>
        [JsonProperty(PropertyName = "displayName", NullValueHandling = NullValueHandling.Ignore)]
        public string DisplayName { get; set; }
    }
}
