/*
 * Lightweight description of a data provider type, carrying the same JSON keys as
 * StreamDataProvider's identity fields but with an int ID rather than a long.
 */
using Newtonsoft.Json;

namespace SellaLor.Model.Stream
{
    public class DataProviderType
    {
        [JsonProperty("authenticationScheme")]
        public string AuthenticationScheme { get; set; }

        [JsonProperty("id")]
        public int ID { get; set; }

        [JsonProperty("key")]
        public string Key { get; set; }

        [JsonProperty("moduleHandler")]
        public string ModuleHandler { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }
    }
}
