/*
 * Carries the fields of a structured error reply as a plain data object. Json.NET maps each
 * property to the lowercase JSON key named in its attribute, and null strings are left out when
 * serializing.
 */
using Newtonsoft.Json;

namespace Melletra.DotNetCore.Connections.Errors
{
    public class DetailedErrorMessage
    {
        [JsonProperty(PropertyName = "status", NullValueHandling = NullValueHandling.Ignore)]
        public int Status { get; set; }

        [JsonProperty(PropertyName = "statusReason", NullValueHandling = NullValueHandling.Ignore)]
        public string StatusReason { get; set; }

        [JsonProperty(PropertyName = "path", NullValueHandling = NullValueHandling.Ignore)]
        public string Path { get; set; }

        [JsonProperty(PropertyName = "message", NullValueHandling = NullValueHandling.Ignore)]
        public string Message { get; set; }

        [JsonProperty(PropertyName = "toe", NullValueHandling = NullValueHandling.Ignore)]
        public string TOE { get; set; }
    }
}
