/*
 * Holds one card row of an admin listing, including the pages the card sits on. It exposes its
 * LastModified number as UTC and local DateTime views, which Json.NET does not serialize.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SellaLor.Utils;

namespace SellaLor.Model.Resource
{
    public class CardSummary
    {
        [JsonProperty(PropertyName = "cardId", NullValueHandling = NullValueHandling.Ignore)]
        public long CardId { get; set; }

        [JsonProperty(PropertyName = "cardTitle", NullValueHandling = NullValueHandling.Ignore)]
        public string CardTitle { get; set; }

        /// <summary>
        /// Nullable, so a missing owner is left out of written JSON instead of appearing as 0.
        /// </summary>
        [JsonProperty(PropertyName = "ownerId", NullValueHandling = NullValueHandling.Ignore)]
        public long? OwnerId { get; set; }

        [JsonProperty(PropertyName = "ownerName", NullValueHandling = NullValueHandling.Ignore)]
        public string OwnerName { get; set; }

        [JsonProperty(PropertyName = "locked", NullValueHandling = NullValueHandling.Ignore)]
        public bool Locked { get; set; }

        [JsonProperty(PropertyName = "problemCount", NullValueHandling = NullValueHandling.Ignore)]
        public long? ProblemCount { get; set; }

        [JsonProperty(PropertyName = "type", NullValueHandling = NullValueHandling.Ignore)]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "lastModified", NullValueHandling = NullValueHandling.Ignore)]
        public long LastModified { get; set; }

        /// <summary>
        /// Each entry names a page and its parent. The list is null, not empty, when the key is
        /// absent, because no constructor creates it.
        /// </summary>
        [JsonProperty(PropertyName = "pageHierarchy", NullValueHandling = NullValueHandling.Ignore)]
        public List<PageHierarchy> PageHeirarchy { get; set; }

        /// <summary>
        /// The getter and the setter both go through DateTimeUnixTimestampHelpers. Setting this
        /// property therefore rewrites LastModified, which is the only form that reaches JSON.
        /// </summary>
        [JsonIgnore]
        public DateTime LastUpdatedDateTimeUtc { get { return DateTimeUnixTimestampHelpers.FromUnixTimestampExtended(LastModified); } set { LastModified = DateTimeUnixTimestampHelpers.ToUnixTimestampExtended(value); } }

        /// <summary>
        /// Read-only. It converts using the machine's time zone, so the same LastModified can give
        /// different results on different hosts.
        /// </summary>
        [JsonIgnore]
        public DateTime LastUpdatedDateTimeLocal { get { return LastUpdatedDateTimeUtc.ToLocalTime(); } }
    }
}
