/*
 * Summary of a publication group in JSON: its id, type and title, the cards it holds with their
 * sizes, and collections that carry lists of integer card indices. Null reference members are
 * dropped on output, while bool and int members are always written.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SellaLor.Model.Resource
{

    /// <summary>
    /// Publication Group Summary entity for a publication group summary
    /// </summary>
    public class PublicationGroupSummary
    {

        [JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore)]
        public string Id { get; set; }

        /// <summary>
        /// The JSON key "type" maps to PublicationGroupType.
        /// </summary>
        [JsonProperty(PropertyName = "type", NullValueHandling = NullValueHandling.Ignore)]
        public string PublicationGroupType { get; set; }

        [JsonProperty(PropertyName = "title", NullValueHandling = NullValueHandling.Ignore)]
        public string Title { get; set; }

        [JsonProperty(PropertyName = "cards", NullValueHandling = NullValueHandling.Ignore)]
        public List<PublicationGroupCardSummary> Cards { get; set; }

        [JsonProperty(PropertyName = "collections", NullValueHandling = NullValueHandling.Ignore)]
        public List<PublicationGroupCollection> Collections { get; set; }

        /// <summary>
        /// The C# property is spelled lowercase, so callers must use locked; the JSON key is
        /// "locked" as well.
        /// </summary>
        [JsonProperty(PropertyName = "locked", NullValueHandling = NullValueHandling.Ignore)]
        public bool locked { get; set; }
    }


    public class PublicationGroupCardSummary
    {

        [JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore)]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "size", NullValueHandling = NullValueHandling.Ignore)]
        public string Size { get; set; }
    }


    public class PublicationGroupCollection
    {
        /// <summary>
        /// Unlike the group and card ids, which are strings, a collection id is an int and is
        /// written even when 0.
        /// </summary>
        [JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore)]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "title", NullValueHandling = NullValueHandling.Ignore)]
        public string Title { get; set; }

        [JsonProperty(PropertyName = "description", NullValueHandling = NullValueHandling.Ignore)]
        public string Description { get; set; }

        [JsonProperty(PropertyName = "minimized", NullValueHandling = NullValueHandling.Ignore)]
        public bool Minimized { get; set; }

        /// <summary>
        /// A null list is left out, while an empty list is written as [].
        /// </summary>
        [JsonProperty(PropertyName = "cardIndices", NullValueHandling = NullValueHandling.Ignore)]
        public List<int> CardIndices { get; set; }
    }
}
