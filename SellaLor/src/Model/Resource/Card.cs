using System.Collections.Generic;
using Newtonsoft.Json;

namespace SellaLor.Model.Resource
{
    /// <summary>
    /// A card from /api/content/v1/cards?urns=…&amp;parts=…; the parts asked for decide which of
    /// Metadata, Datasources and DrillPath are filled.
    /// </summary>
    public class Card
    {
        /// <summary>
        /// Values of the parts query parameter; sent in lower case.
        /// </summary>
        public enum Part
        {
            Metadata,
            /// <summary>
            /// Lower-cased this becomes datasources_v2; renaming a member changes the value sent.
            /// </summary>
            Datasources_v2,
            Properties
        }

        /// <summary>
        /// CardId, CardUpdated and the bool flags are not nullable, so they are always written, and
        /// a missing key leaves 0 or false.
        /// </summary>
        [JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore)]
        public long CardId { get; set; }

        [JsonProperty(PropertyName = "urn", NullValueHandling = NullValueHandling.Ignore)]
        public string Urn { get; set; }

        [JsonProperty(PropertyName = "type", NullValueHandling = NullValueHandling.Ignore)]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "title", NullValueHandling = NullValueHandling.Ignore)]
        public string Title { get; set; }

        [JsonProperty(PropertyName = "description", NullValueHandling = NullValueHandling.Ignore)]
        public string Description { get; set; }

        /// <summary>
        /// Read from badgeUpdated; the property name does not match the key.
        /// </summary>
        [JsonProperty(PropertyName = "badgeUpdated", NullValueHandling = NullValueHandling.Ignore)]
        public long CardUpdated { get; set; }

        /// <summary>
        /// Nullable, unlike CardId, so an absent creatorId stays null rather than 0.
        /// </summary>
        [JsonProperty(PropertyName = "creatorId", NullValueHandling = NullValueHandling.Ignore)]
        public long? CreatorUserId { get; set; }

        [JsonProperty(PropertyName = "dateUpdated", NullValueHandling = NullValueHandling.Ignore)]
        public long? DataUpdated { get; set; }

        [JsonProperty(PropertyName = "ownerId", NullValueHandling = NullValueHandling.Ignore)]
        public long? OwnerUserId { get; set; }

        [JsonProperty(PropertyName = "active", NullValueHandling = NullValueHandling.Ignore)]
        public bool Active { get; set; }

        [JsonProperty(PropertyName = "allowTableDrill", NullValueHandling = NullValueHandling.Ignore)]
        public bool AllowTableDrill { get; set; }

        [JsonProperty(PropertyName = "locked", NullValueHandling = NullValueHandling.Ignore)]
        public bool Locked { get; set; }

        [JsonProperty(PropertyName = "metadata", NullValueHandling = NullValueHandling.Ignore)]
        public Metadata Metadata { get; set; }

        [JsonProperty(PropertyName = "drillPath", NullValueHandling = NullValueHandling.Ignore)]
        public CardDrillPath DrillPath { get; set; }
    }

    /// <summary>
    /// Ids of the drill cards under a card, in drill order.
    /// </summary>
    public class CardDrillPath
    {
        [JsonProperty(PropertyName = "ids", NullValueHandling = NullValueHandling.Ignore)]
        public List<string> ids { get; set; }
    }

    /// <summary>
    /// Not the same type as Schema.Metadata in SellaLor.Model.Data; the using directives decide
    /// which one a file sees.
    /// </summary>
    public class Metadata
    {
        [JsonProperty(PropertyName = "chartType", NullValueHandling = NullValueHandling.Ignore)]
        public string ChartType { get; set; }
    }
}
