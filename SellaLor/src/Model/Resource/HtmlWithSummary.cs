/*
 * Pairs an HTML string with a Summary object. Either one is left out of written JSON when it is
 * null.
 */
using Newtonsoft.Json;

namespace SellaLor.Model.Resource
{
    public class HtmlWithSummary
    {
        [JsonProperty(PropertyName = "html", NullValueHandling = NullValueHandling.Ignore)]
        public string Html { get; set; }

        [JsonProperty(PropertyName = "summary", NullValueHandling = NullValueHandling.Ignore)]
        public Summary Summary { get; set; }
    }
}
