/*
 * Describes the data provider attached to a stream: its identity and handler fields, the
 * authentication scheme with its list of AuthSchemeConfig settings, presence flags and a
 * string-to-string translation map.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SellaLor.Model.Stream
{
    public class StreamDataProvider
    {
        [JsonProperty("authenticationScheme")]
        public string AuthenticationScheme { get; set; }

        /// <summary>
        /// The C# name differs from the JSON key, and serialization follows the
        /// "authenticationSchemeConfiguration" key.
        /// </summary>
        [JsonProperty("authenticationSchemeConfiguration")]
        public List<AuthSchemeConfig> AuthSchemaConfig { get; set; }

        [JsonProperty("connectorValidatorPresent")]
        public bool ConnectorValidatorPresent { get; set; }

        /// <summary>
        /// Held as a string, unlike the numeric ID below.
        /// </summary>
        [JsonProperty("defaultConnectorId")]
        public string DefaultConnectorID { get; set; }

        [JsonProperty("defaultConnectorLabel")]
        public string DefaultConnectorLabel { get; set; }

        [JsonProperty("id")]
        public long ID { get; set; }

        [JsonProperty("key")]
        public string Key { get; set; }

        [JsonProperty("moduleHandler")]
        public string ModuleHandler { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("resourceBundlePresent")]
        public bool ResourceBundlePresent { get; set; }

        /// <summary>
        /// Keys and values are both strings, and a missing map stays null.
        /// </summary>
        [JsonProperty("translationMap")]
        public Dictionary<string, string> TranslationMap { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }
    }
}
