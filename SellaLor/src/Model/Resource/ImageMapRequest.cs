using Newtonsoft.Json;

namespace SellaLor.Model.Resource
{
    /// <summary>
    /// Provides behavior associated with Image Map API calls
    /// </summary>
    internal class ImageMapRequest : Request.ImageMapAndFilterRequest
    {
        // The width of the card image to return
        [JsonProperty(PropertyName = "width")]
        public long Width { get; set; }

        // The height of the card image to return
        [JsonProperty(PropertyName = "height")]
        public long Height { get; set; }
    }
}
