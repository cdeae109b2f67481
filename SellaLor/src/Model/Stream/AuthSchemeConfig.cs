/*
 * Describes one setting of a data provider's authentication scheme: its name, type, default,
 * display text and tooltip, plus flags for required and encrypted values.
 */
using Newtonsoft.Json;

namespace SellaLor.Model.Stream
{
    public class AuthSchemeConfig
    {
        [JsonProperty("defaultValue")]
        public string DefaultValue { get; set; }

        [JsonProperty("encrypted")]
        public bool Encrypted { get; set; }

        [JsonProperty("id")]
        public long ID { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("required")]
        public bool Required { get; set; }

        [JsonProperty("restrictions")]
        public string Restrictions { get; set; }

        /// <summary>
        /// SortOrder is a long, while Restrictions and DefaultValue are plain strings, and no
        /// parsing or validation happens here.
        /// </summary>
        [JsonProperty("sortOrder")]
        public long SortOrder { get; set; }

        [JsonProperty("text")]
        public string Text { get; set; }

        [JsonProperty("tooltipText")]
        public string TooltipText { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }
    }
}
