using Newtonsoft.Json;

namespace SellaLor.Model.User
{
    /// <summary>
    /// Reply of GET /api/content/v1/mobile/environment.
    /// </summary>
    public class UserEnvironment
    {
        [JsonProperty(PropertyName = "melletraAppsDomain")]
        public string MelletraAppsDomain { get; set; }

        [JsonProperty(PropertyName = "user")]
        public UserV3 User { get; set; }

        [JsonProperty(PropertyName = "customer")]
        public string Customer { get; set; }

        [JsonProperty(PropertyName = "locale")]
        public string Locale { get; set; }

        [JsonProperty(PropertyName = "environment")]
        public string Environment { get; set; }
    }
}
