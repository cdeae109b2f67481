using Newtonsoft.Json;

namespace SellaLor.Model.Stream
{
    /// <summary>
    /// The phase a stream execution has reached ("latestPhase").
    /// </summary>
    public class StreamExecutionPhase
    {
        [JsonProperty("phase")]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public PhaseTypes Phase { get; set; }
    }
}
