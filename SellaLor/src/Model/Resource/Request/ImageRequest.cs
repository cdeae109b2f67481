/*
 * Request body with an image map flag and a size string, keyed "imageMap" and "size".
 */
using Newtonsoft.Json;

namespace SellaLor.Model.Resource.Request
{
    public class ImageRequest
    {
        [JsonProperty(PropertyName = "imageMap")]
        public bool imageMap { get; set; }

        [JsonProperty(PropertyName = "size")]
        public string size { get; set; }
    }
}
