/*
 * Holds the parsed form of a JSON payload that lists channels. The top-level channels array
 * becomes Channel objects, and each attribute maps one JSON key to a property. Nothing here
 * converts or checks values, and the long time fields stay as raw numbers.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace SellaLor.Model.Buzz
{
    public class BuzzChannel
    {
        /// <summary>
        /// This property has no JsonProperty attribute, so Newtonsoft's default name matching ties
        /// the JSON key to this lowercase name.
        /// </summary>
        public List<Channel> channels { get; set; }

        public class Channel
        {
            [JsonProperty(PropertyName = "type")]
            public string Type { get; set; }

            [JsonProperty(PropertyName = "id")]
            public string Id { get; set; }

            [JsonProperty(PropertyName = "title")]
            public string Title { get; set; }

            [JsonProperty(PropertyName = "createdByType")]
            public string CreatedByType { get; set; }

            [JsonProperty(PropertyName = "createdById")]
            public string CreatedById { get; set; }

            [JsonProperty(PropertyName = "defaultPermission")]
            public string DefaultPermission { get; set; }

            [JsonProperty(PropertyName = "publicPermission")]
            public string PublicPermission { get; set; }

            /// <summary>
            /// The timestamps and counters in this class stay as raw long values. Unlike the data
            /// flow models, nothing converts them to DateTime.
            /// </summary>
            [JsonProperty(PropertyName = "lastUpdated")]
            public long LastUpdated { get; set; }

            [JsonProperty(PropertyName = "lastUpdatedExcludingHuddles")]
            public long LastUpdatedExcludingHuddles { get; set; }

            [JsonProperty(PropertyName = "index")]
            public long Index { get; set; }

            [JsonProperty(PropertyName = "created")]
            public long Created { get; set; }

            [JsonProperty(PropertyName = "modified")]
            public long Modified { get; set; }

            [JsonProperty(PropertyName = "replyCount")]
            public long ReplyCount { get; set; }

            [JsonProperty(PropertyName = "migratedFromV2")]
            public bool MigratedFromV2 { get; set; }
        }
    }
}
