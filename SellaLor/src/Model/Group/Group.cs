using System.Collections.Generic;
using Newtonsoft.Json;

namespace SellaLor.Model.Group
{
    /// <summary>
    /// A group from /api/content/v2/groups; UserIds are its members.
    /// </summary>
    public class Group
    {
        /// <summary>
        /// Each field is left out of the JSON when null, so a new group can be sent without an id.
        /// </summary>
        [JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore)]
        public long? Id { get; set; }

        [JsonProperty(PropertyName = "name", NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "userIds", NullValueHandling = NullValueHandling.Ignore)]
        public List<long> UserIds { get; set; }
    }
}
