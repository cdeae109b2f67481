/*
 * Response shape holding payload, summary number and query strings; with no NullValueHandling set,
 * unset members are written as JSON null.
 */
using Newtonsoft.Json;

namespace SellaLor.Model.Resource
{
    /// <summary>
    /// Rendered card 
    /// </summary>
    public class RenderedCard
    {

        [JsonProperty(PropertyName = "payload")]
        public string Payload { get; set; }

        [JsonProperty(PropertyName = "summaryNumber")]
        public string SummaryNumber { get; set; }

        [JsonProperty(PropertyName = "query")]
        public string Query { get; set; }
    }
}
