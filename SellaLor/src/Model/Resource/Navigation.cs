/*
 * Navigation shape: a landing page id, integer favorites and a list of Page objects; null members
 * are left out when serialized.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SellaLor.Model.Resource
{

    /// <summary>
    /// Navigation entity
    /// </summary>
    public class Navigation
    {
        [JsonProperty(PropertyName = "landingPageId", NullValueHandling = NullValueHandling.Ignore)]
        public string LandingPageId { get; set; }

        [JsonProperty(PropertyName = "favorites", NullValueHandling = NullValueHandling.Ignore)]
        public List<int> Favorites { get; set; }

        /// <summary>
        /// Each Page can nest further Pages in Children, so this list is the root of a tree.
        /// </summary>
        [JsonProperty(PropertyName = "pages", NullValueHandling = NullValueHandling.Ignore)]
        public List<Page> Pages { get; set; }
    }
}
