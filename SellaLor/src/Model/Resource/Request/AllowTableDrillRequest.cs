using Newtonsoft.Json;

namespace SellaLor.Model.Resource.Request
{

    /// <summary>
    /// Model for the request to allow a table drill to a file
    /// </summary>
    public class AllowTableDrillRequest
    {
        /// <summary>
        /// Always written, even when false.
        /// </summary>
        [JsonProperty(PropertyName = "allowTableDrill", NullValueHandling = NullValueHandling.Ignore)]
        public bool AllowTableDrill { get; set; }

        
        /// <summary>
        /// Parameterless constructor used by the JSON deserializer; the default is false.
        /// </summary>
        public AllowTableDrillRequest()
        {
            AllowTableDrill = false;
        }

        /// <summary>
        /// Sets the flag explicitly for outgoing requests.
        /// </summary>
        public AllowTableDrillRequest(bool allowTableDrill)
        {
            AllowTableDrill = allowTableDrill;
        }
    }
}
