/*
 * Paging info for data flow lists: the total count, limit and offset.
 */
using Newtonsoft.Json;

namespace SellaLor.Model.DataFlow
{
    public class MetaData
    {
        [JsonProperty(PropertyName = "totalCount")]
        public int TotalCount { get; set; }

        /// <summary>
        /// The type is a non-nullable int, so with Ignore a JSON null is skipped and the value
        /// stays 0 instead of causing an error.
        /// </summary>
        [JsonProperty(PropertyName = "limit", NullValueHandling = NullValueHandling.Ignore)]
        public int Limit { get; set; }

        [JsonProperty(PropertyName = "offset", NullValueHandling = NullValueHandling.Ignore)]
        public int Offset { get; set; }
    }
}
