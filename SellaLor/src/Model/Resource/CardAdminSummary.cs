/*
 * Wraps one page of card summaries together with a total count, and Json.NET reads and writes it
 * using the keys named in its attributes.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SellaLor.Model.Resource
{
    public class CardAdminSummary
    {
        [JsonProperty(PropertyName = "cardAdminSummaries", NullValueHandling = NullValueHandling.Ignore)]
        public List<CardSummary> CardAdminSummaries { get; set; }

        [JsonProperty(PropertyName = "totalCardCount", NullValueHandling = NullValueHandling.Ignore)]
        public long? TotalCardCount { get; set; }

        public CardAdminSummary()
        {
            // Keeps the list non-null when the JSON omits the key or sends null, because
            // NullValueHandling.Ignore skips a null value.
            this.CardAdminSummaries = new List<CardSummary>();
        }
    }
}
