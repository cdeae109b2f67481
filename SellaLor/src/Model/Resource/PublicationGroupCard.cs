/*
 * Describes a card together with its subscriptions, metadata, overrides and owner, and adds
 * DateTime views over its badgeUpdated and dateUpdated numbers. Json.NET serializes only the raw
 * numbers. The four DateTime properties are computed on every read, and two of them return null
 * when no update time is present.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SellaLor.Utils;

namespace SellaLor.Model.Resource
{
    public class PublicationGroupCard
    {
        /// <summary>
        /// Typed as string, while CardResourceAccess.Urn is a long, so values cannot be passed
        /// between the two classes without conversion.
        /// </summary>
        [JsonProperty(PropertyName = "urn", NullValueHandling = NullValueHandling.Ignore)]
        public string Urn { get; set; }

        [JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore)]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "type", NullValueHandling = NullValueHandling.Ignore)]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "badgeUpdated", NullValueHandling = NullValueHandling.Ignore)]
        public long BadgeUpdated { get; set; }

        [JsonProperty(PropertyName = "ownerId", NullValueHandling = NullValueHandling.Ignore)]
        public int OwnerId { get; set; }

        [JsonProperty(PropertyName = "description", NullValueHandling = NullValueHandling.Ignore)]
        public string Description { get; set; }

        /// <summary>
        /// When reading, Json.NET falls back to a case-insensitive match, so "title" also fills
        /// this property. When writing, the key is emitted exactly as "Title".
        /// </summary>
        [JsonProperty(PropertyName = "Title", NullValueHandling = NullValueHandling.Ignore)]
        public string Title { get; set; }

        [JsonProperty(PropertyName = "active", NullValueHandling = NullValueHandling.Ignore)]
        public bool Active { get; set; }

        [JsonProperty(PropertyName = "allowTableDrill", NullValueHandling = NullValueHandling.Ignore)]
        public bool AllowTableDrill { get; set; }

        [JsonProperty(PropertyName = "locked", NullValueHandling = NullValueHandling.Ignore)]
        public bool Locked { get; set; }

        /// <summary>
        /// Null, not empty, when the key is absent, because nothing in this class creates the list.
        /// </summary>
        [JsonProperty(PropertyName = "subscriptions", NullValueHandling = NullValueHandling.Ignore)]
        public List<PublicationGroupSubscription> Subscriptions { get; set; }

        [JsonProperty(PropertyName = "metadata", NullValueHandling = NullValueHandling.Ignore)]
        public PublicationGroupMetadata Metadata { get; set; }

        /// <summary>
        /// The JSON key differs from the property name, and only this attribute ties the two
        /// together.
        /// </summary>
        [JsonProperty(PropertyName = "domoapp", NullValueHandling = NullValueHandling.Ignore)]
        public Domoapp MelletraApp { get; set; }

        [JsonProperty(PropertyName = "metadataOverrides", NullValueHandling = NullValueHandling.Ignore)]
        public MetadataOverrides MetadataOverrides { get; set; }

        [JsonProperty(PropertyName = "owner", NullValueHandling = NullValueHandling.Ignore)]
        public Owner Owner { get; set; }

        [JsonProperty(PropertyName = "creatorId", NullValueHandling = NullValueHandling.Ignore)]
        public int? CreatorId { get; set; }

        [JsonProperty(PropertyName = "delegatorId", NullValueHandling = NullValueHandling.Ignore)]
        public int? DelegatorId { get; set; }

        /// <summary>
        /// Mapped to the "dateUpdated" key and nullable, so a card without that value keeps null
        /// instead of 0.
        /// </summary>
        [JsonProperty(PropertyName = "dateUpdated", NullValueHandling = NullValueHandling.Ignore)]
        public long? DataUpdated { get; set; }

        /// <summary>
        /// Reading converts BadgeUpdated through the helper. Assigning converts back and overwrites
        /// BadgeUpdated, which is the value that gets serialized.
        /// </summary>
        [JsonIgnore]
        public DateTime CardUpdatedDateTimeUtc { get { return DateTimeUnixTimestampHelpers.FromUnixTimestampExtended(this.BadgeUpdated); } set { this.BadgeUpdated = DateTimeUnixTimestampHelpers.ToUnixTimestampExtended(value); } }

        [JsonIgnore]
        public DateTime CardUpdatedDateTimeLocal { get { return CardUpdatedDateTimeUtc.ToLocalTime(); } }

        /// <summary>
        /// Returns null when DataUpdated is null instead of converting a default value. There is no
        /// setter, so change DataUpdated directly.
        /// </summary>
        [JsonIgnore]
        public DateTime? DataUpdatedDateTimeUtc { get { return this.DataUpdated.HasValue ? DateTimeUnixTimestampHelpers.FromUnixTimestampExtended(this.DataUpdated.Value) : (DateTime?)null; } }

        /// <summary>
        /// Passes a null through unchanged; otherwise it converts the UTC value using the host's
        /// time zone.
        /// </summary>
        [JsonIgnore]
        public DateTime? DataUpdatedDateTimeLocal { get { return this.DataUpdatedDateTimeUtc.HasValue ? this.DataUpdatedDateTimeUtc.Value.ToLocalTime() : (DateTime?)null; } }
    }
}
