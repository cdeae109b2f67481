/*
 * JSON shapes for PdpPolicy, which holds a name, an id, a data source id, the user and group ids
 * it applies to, and a list of Parameter conditions, with Resources as a nested object. Enabled is
 * a standalone wrapper around one flag. Every member skips null values on write.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SellaLor.Model.Data
{
    public class PdpPolicy
    {
        [JsonProperty(PropertyName = "name", NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }

        /// <summary>
        /// The JSON key is filterGroupId. As an Int32 this is always written and reads 0 when
        /// absent.
        /// </summary>
        [JsonProperty(PropertyName = "filterGroupId", NullValueHandling = NullValueHandling.Ignore)]
        public Int32 PdpPolicyId { get; set; }

        [JsonProperty(PropertyName = "dataSourceId", NullValueHandling = NullValueHandling.Ignore)]
        public string DataSourceId { get; set; }

        [JsonProperty(PropertyName = "type", NullValueHandling = NullValueHandling.Ignore)]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "userIds", NullValueHandling = NullValueHandling.Ignore)]
        public List<Int32> UserIds { get; set; }

        [JsonProperty(PropertyName = "groupIds", NullValueHandling = NullValueHandling.Ignore)]
        public List<Int32> GroupIds { get; set; }

        [JsonProperty(PropertyName = "resources", NullValueHandling = NullValueHandling.Ignore)]
        public Resources Resources { get; set; }

        [JsonProperty(PropertyName = "parameters", NullValueHandling = NullValueHandling.Ignore)]
        public List<Parameter> Parameters { get; set; }
    }

    /// <summary>
    /// Unlike the integer id lists on PdpPolicy, these ids are strings under the upper-case keys
    /// GROUP and USER.
    /// </summary>
    public class Resources
    {
        [JsonProperty(PropertyName = "GROUP", NullValueHandling = NullValueHandling.Ignore)]
        public List<string> GroupIds { get; set; }

        [JsonProperty(PropertyName = "USER", NullValueHandling = NullValueHandling.Ignore)]
        public List<string> UserIds { get; set; }
    }

    /// <summary>
    /// One condition. Value and Values are separate JSON keys, one for a single value and one for a
    /// list.
    /// </summary>
    public class Parameter
    {
        [JsonProperty(PropertyName = "name", NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "value", NullValueHandling = NullValueHandling.Ignore)]
        public string Value { get; set; }

        [JsonProperty(PropertyName = "values", NullValueHandling = NullValueHandling.Ignore)]
        public List<string> Values { get; set; }

        [JsonProperty(PropertyName = "type", NullValueHandling = NullValueHandling.Ignore)]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "operator", NullValueHandling = NullValueHandling.Ignore)]
        public string Operator { get; set; }

        /// <summary>
        /// Nullable so that an unset flag is omitted from written JSON, where a plain bool would
        /// always be written as false.
        /// </summary>
        [JsonProperty(PropertyName = "not", NullValueHandling = NullValueHandling.Ignore)]
        public Boolean? Not { get; set; }
    }

    public class Enabled
    {
        [JsonProperty(PropertyName = "enabled", NullValueHandling = NullValueHandling.Ignore)]
        public bool IsEnabled { get; set; }
    }
}
