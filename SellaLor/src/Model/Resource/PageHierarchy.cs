/*
 * Names one page and its parent page by id and title, as listed in CardSummary's page hierarchy.
 */
using Newtonsoft.Json;

namespace SellaLor.Model.Resource
{
    public class PageHierarchy
    {
        [JsonProperty(PropertyName = "pageId", NullValueHandling = NullValueHandling.Ignore)]
        public long PageId { get; set; }

        /// <summary>
        /// Nullable, so a page with no parent is read as null and left out of written JSON.
        /// </summary>
        [JsonProperty(PropertyName = "parentPageId", NullValueHandling = NullValueHandling.Ignore)]
        public long? ParentPageId { get; set; }

        [JsonProperty(PropertyName = "title", NullValueHandling = NullValueHandling.Ignore)]
        public string Title { get; set; }

        [JsonProperty(PropertyName = "parentPageTitle", NullValueHandling = NullValueHandling.Ignore)]
        public string ParentPageTitle { get; set; }
    }
}
