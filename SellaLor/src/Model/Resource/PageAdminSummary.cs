/*
 * Wraps one page of page summaries with a total count. Unlike CardAdminSummary it has no
 * constructor, so the list stays null until JSON or a caller sets it.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SellaLor.Model.Resource
{
    public class PageAdminSummary
    {
        [JsonProperty(PropertyName = "pageAdminSummaries", NullValueHandling = NullValueHandling.Ignore)]
        public List<PageSummary> PageAdminSummaries { get; set; }

        [JsonProperty(PropertyName = "totalPageCount", NullValueHandling = NullValueHandling.Ignore)]
        public long? TotalPageCount { get; set; }
    }
}
