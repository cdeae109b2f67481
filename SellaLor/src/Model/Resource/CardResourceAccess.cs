/*
 * Describes one card together with who may reach it: its identity and owner fields, three state
 * flags, and a nested ResourceAccessV2 that holds the user and group ids with access. Json.NET
 * maps each property to the camel-case key named in its attribute.
 */
using Newtonsoft.Json;
using System;
using SellaLor.Model.Group;
using SellaLor.Utils;
using SellaLor.Model.User;

namespace SellaLor.Model.Resource
{
    public class CardResourceAccess
    {
        /// <summary>
        /// Non-nullable value types like this one are always written, because
        /// NullValueHandling.Ignore drops only null values. When reading, a JSON null is skipped
        /// and the property stays 0.
        /// </summary>
        [JsonProperty(PropertyName = "urn", NullValueHandling = NullValueHandling.Ignore)]
        public long Urn { get; set; }

        [JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore)]
        public long ID { get; set; }

        [JsonProperty(PropertyName = "type", NullValueHandling = NullValueHandling.Ignore)]
        public string Type { get; set; }

        /// <summary>
        /// Kept as the raw number from the JSON. Unlike the summary classes, this class offers no
        /// DateTime view of it.
        /// </summary>
        [JsonProperty(PropertyName = "badgeUpdated", NullValueHandling = NullValueHandling.Ignore)]
        public long BadgeUpdated { get; set; }

        [JsonProperty(PropertyName = "dataUpdated", NullValueHandling = NullValueHandling.Ignore)]
        public long DataUpdated { get; set; }

        [JsonProperty(PropertyName = "creatorId", NullValueHandling = NullValueHandling.Ignore)]
        public long CreatorID { get; set; }

        [JsonProperty(PropertyName = "delegatorId", NullValueHandling = NullValueHandling.Ignore)]
        public long DelegatorID { get; set; }

        [JsonProperty(PropertyName = "ownerId", NullValueHandling = NullValueHandling.Ignore)]
        public long OwnerID { get; set; }

        [JsonProperty(PropertyName = "title", NullValueHandling = NullValueHandling.Ignore)]
        public string Title { get; set; }

        [JsonProperty(PropertyName = "active", NullValueHandling = NullValueHandling.Ignore)]
        public Boolean Active { get; set; }

        [JsonProperty(PropertyName = "allowTableDrill", NullValueHandling = NullValueHandling.Ignore)]
        public Boolean AllowTableDrill { get; set; }

        [JsonProperty(PropertyName = "locked", NullValueHandling = NullValueHandling.Ignore)]
        public Boolean Locked { get; set; }

        /// <summary>
        /// Null when the key is missing or null, so check it before reading its Users or Groups
        /// lists.
        /// </summary>
        [JsonProperty(PropertyName = "resourceAccess", NullValueHandling = NullValueHandling.Ignore)]
        public ResourceAccessV2 ResourceAccess { get; set; }
    }
}
