/*
 * Holds one page row of an admin listing, with its parent page, owner, lock state and card count.
 * It adds DateTime views over its LastModified number, and those views are not serialized.
 */
using System;
using SellaLor.Utils;
using Newtonsoft.Json;

namespace SellaLor.Model.Resource
{
    public class PageSummary
    {
        [JsonProperty(PropertyName = "pageId", NullValueHandling = NullValueHandling.Ignore)]
        public long PageId { get; set; }

        /// <summary>
        /// Null for a page without a parent. Nullable fields like this one are dropped from written
        /// JSON when unset.
        /// </summary>
        [JsonProperty(PropertyName = "parentPageId", NullValueHandling = NullValueHandling.Ignore)]
        public long? ParentPageId { get; set; }

        [JsonProperty(PropertyName = "pageTitle", NullValueHandling = NullValueHandling.Ignore)]
        public string PageTitle { get; set; }

        [JsonProperty(PropertyName = "parentPageTitle", NullValueHandling = NullValueHandling.Ignore)]
        public string ParentPageTitle { get; set; }

        [JsonProperty(PropertyName = "ownerId", NullValueHandling = NullValueHandling.Ignore)]
        public long? OwnerId { get; set; }

        [JsonProperty(PropertyName = "ownerName", NullValueHandling = NullValueHandling.Ignore)]
        public string OwnerName { get; set; }

        [JsonProperty(PropertyName = "locked", NullValueHandling = NullValueHandling.Ignore)]
        public bool Locked { get; set; }

        [JsonProperty(PropertyName = "cardCount", NullValueHandling = NullValueHandling.Ignore)]
        public long? CardCount { get; set; }

        /// <summary>
        /// This is the only timestamp form that is serialized; both DateTime properties below are
        /// derived from it.
        /// </summary>
        [JsonProperty(PropertyName = "lastModified", NullValueHandling = NullValueHandling.Ignore)]
        public long LastModified { get; set; }

        /// <summary>
        /// Setting this writes back through ToUnixTimestampExtended, so this view and LastModified
        /// always describe the same moment.
        /// </summary>
        [JsonIgnore]
        public DateTime LastUpdatedDateTimeUtc { get { return DateTimeUnixTimestampHelpers.FromUnixTimestampExtended(LastModified); } set { LastModified = DateTimeUnixTimestampHelpers.ToUnixTimestampExtended(value); } }

        /// <summary>
        /// Depends on the host's time zone and has no setter; change the time through the UTC
        /// property or LastModified.
        /// </summary>
        [JsonIgnore]
        public DateTime LastUpdatedDateTimeLocal { get { return LastUpdatedDateTimeUtc.ToLocalTime(); } }
    }
}
