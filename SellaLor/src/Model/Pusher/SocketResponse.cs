/*
 * Two Json.NET data holders: one maps an "auth" string, the other an application key, channel,
 * host and SSL port, all read and written as strings.
 */
using Newtonsoft.Json;

namespace SellaLor.Model.Pusher
{
    public class AuthenticationResponse
    {
        [JsonProperty("auth")]
        public string Auth { get; set; }
    }

    public class SocketResponse
    {
        [JsonProperty("applicationKey")]
        public string ApplicationKey { get; set; }
        [JsonProperty("channel")]
        public string Channel { get; set; }
        [JsonProperty("host")]
        public string Host { get; set; }
        [JsonProperty("sslPort")]
        public string SslPort { get; set; }
    }
}
