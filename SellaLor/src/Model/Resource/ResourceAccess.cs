using SellaLor.Model.Group;
using SellaLor.Model.User;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace SellaLor.Model.Resource
{
    /// <summary>
    /// Used only for getting the current access on a card/page
    /// </summary>
    public class ResourceAccess
    {
        /// <summary>
        /// Users with access
        /// </summary>
        [JsonProperty(PropertyName = "users", NullValueHandling = NullValueHandling.Ignore)]
        public List<User.User> Users { get; set; }

        /// <summary>
        /// Groups with access
        /// </summary>
        [JsonProperty(PropertyName = "groups", NullValueHandling = NullValueHandling.Ignore)]
        public List<Group.Group> Groups { get; set; }

        /// <summary>
        /// Resource for these users and groups
        /// </summary>
        [JsonProperty(PropertyName = "resource", NullValueHandling = NullValueHandling.Ignore)]
        public Resource Resource { get; set; }

        /// <summary>
        /// Total count of users with access to this resource
        /// </summary>
        [JsonProperty(PropertyName = "totalUserCount", NullValueHandling = NullValueHandling.Ignore)]
        public int TotalUserCount { get; set; }
    }

    /// <summary>
    /// Used only for getting the current access on a card/page
    /// </summary>
    public class Resource
    {
        /// <summary>
        /// String id, whereas CardResourceAccess uses long ids.
        /// </summary>
        [JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore)]
        public string Id { get; set; }

        /// <summary>
        /// Resource kind as sent by the service, kept as a plain string.
        /// </summary>
        [JsonProperty(PropertyName = "type", NullValueHandling = NullValueHandling.Ignore)]
        public string Type { get; set; }
    }

    /// <summary>
    /// Used only for getting the current access on a card/page
    /// </summary>
    public class ResourceAccessV2
    {
        /// <summary>
        /// Users with access
        /// </summary>
        [JsonProperty(PropertyName = "userIds", NullValueHandling = NullValueHandling.Ignore)]
        public List<long> Users { get; set; }

        /// <summary>
        /// Groups with access
        /// </summary>
        [JsonProperty(PropertyName = "groupIds", NullValueHandling = NullValueHandling.Ignore)]
        public List<long> Groups { get; set; }

        /// <summary>
        /// Resource for these users and groups
        /// </summary>
        [JsonProperty(PropertyName = "resource", NullValueHandling = NullValueHandling.Ignore)]
        public Resource Resource { get; set; }

        /// <summary>
        /// Total count of users with access to this resource
        /// </summary>
        [JsonProperty(PropertyName = "totalUserCount", NullValueHandling = NullValueHandling.Ignore)]
        public int TotalUserCount { get; set; }
    }
}
