/*
 * Describes one data subscription of a card: its data source, component, query and display
 * details, plus a small Properties object for formulas. PublicationGroupCard lists these under its
 * subscriptions key.
 */
using Newtonsoft.Json;

namespace SellaLor.Model.Resource
{
    public class Properties
    {
        /// <summary>
        /// Held as a string, so formula data must arrive already encoded as text.
        /// </summary>
        [JsonProperty(PropertyName = "formulas", NullValueHandling = NullValueHandling.Ignore)]
        public string Formulas { get; set; }
    }

    public class PublicationGroupSubscription
    {
        /// <summary>
        /// An int here, while CardSummary.CardId is a long, so an id beyond int range cannot be
        /// read into this class.
        /// </summary>
        [JsonProperty(PropertyName = "cardId", NullValueHandling = NullValueHandling.Ignore)]
        public int CardId { get; set; }

        [JsonProperty(PropertyName = "dataSourceId", NullValueHandling = NullValueHandling.Ignore)]
        public string DataSourceId { get; set; }

        [JsonProperty(PropertyName = "dataSourceName", NullValueHandling = NullValueHandling.Ignore)]
        public string DataSourceName { get; set; }

        [JsonProperty(PropertyName = "componentName", NullValueHandling = NullValueHandling.Ignore)]
        public string ComponentName { get; set; }

        [JsonProperty(PropertyName = "active", NullValueHandling = NullValueHandling.Ignore)]
        public bool Active { get; set; }

        /// <summary>
        /// The query is held as text, so a JSON object at this key cannot be read into it. Any
        /// parsing of the query happens outside this class.
        /// </summary>
        [JsonProperty(PropertyName = "jsonQuery", NullValueHandling = NullValueHandling.Ignore)]
        public string JsonQuery { get; set; }

        [JsonProperty(PropertyName = "displayType", NullValueHandling = NullValueHandling.Ignore)]
        public string DisplayType { get; set; }

        [JsonProperty(PropertyName = "dataType", NullValueHandling = NullValueHandling.Ignore)]
        public string DataType { get; set; }

        [JsonProperty(PropertyName = "providerType", NullValueHandling = NullValueHandling.Ignore)]
        public string ProviderType { get; set; }

        [JsonProperty(PropertyName = "properties", NullValueHandling = NullValueHandling.Ignore)]
        public Properties Properties { get; set; }
    }
}
