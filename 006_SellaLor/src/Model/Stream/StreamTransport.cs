using Newtonsoft.Json;

namespace SellaLor.Model.Stream
{
    /// <summary>
    /// How data reaches a stream ("transport" of a stream).
    /// </summary>
    public class StreamTransport
    {
        [JsonProperty("type")]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public TransportType Type { get; set; }
    }
}
