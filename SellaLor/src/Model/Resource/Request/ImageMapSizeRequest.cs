using Newtonsoft.Json;

namespace SellaLor.Model.Resource.Request
{
    /// <summary>
    /// Provides behavior associated with image map size APIs.
    /// </summary>
    internal class ImageMapSizeRequest : ImageMapAndFilterRequest
    {
        /// <summary>
        /// Indicates if an image size ratio is to be returned
        /// </summary>
        [JsonProperty(PropertyName = "size")]
        public string Size { get; set; }
    }
}
