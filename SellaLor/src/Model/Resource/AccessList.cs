using System.Collections.Generic;
using Newtonsoft.Json;

namespace SellaLor.Model.Resource
{
    /// <summary>
    /// Reply of GET /api/content/v1/share/accesslist/{page|badge}/{id}.
    /// </summary>
    public class AccessList : ResourceAccess
    {
    }

    /// <summary>
    /// A customer state, e.g. GET /api/content/v1/customer-states/melletra.calendar.tablename.
    /// </summary>
    public class NameValuePair
    {
        [JsonProperty(PropertyName = "name", NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "value", NullValueHandling = NullValueHandling.Ignore)]
        public string Value { get; set; }
    }

    /// <summary>
    /// Reply of GET /api/content/v1/access/users/{userId}: the pages (by id) and cards the user
    /// can see.
    /// </summary>
    public class UserAcessResponse
    {
        [JsonProperty(PropertyName = "pages", NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<string, Page> Pages { get; set; }

        [JsonProperty(PropertyName = "cards", NullValueHandling = NullValueHandling.Ignore)]
        public List<Card> Cards { get; set; }
    }
}
