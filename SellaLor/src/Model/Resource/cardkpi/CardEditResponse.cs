using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SellaLor.Model.Resource.cardkpi
{
    /// <summary>
    /// KPI data response from GET /cardkpi/info/:id
    /// </summary>
    public class CardEditResponse
    {

        /// <summary>
        /// Entity id
        /// </summary>
        [JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore)]
        public long Id { get; set; }

        /// <summary>
        /// Object specific URN
        /// </summary>
        [JsonProperty(PropertyName = "urn", NullValueHandling = NullValueHandling.Ignore)]
        public string Urn { get; set; }

        /// <summary>
        /// KPI defintion
        /// </summary>
        [JsonProperty(PropertyName = "definition", NullValueHandling = NullValueHandling.Ignore)]
        public CardKpiDefinition Definition { get; set; }

        /// <summary>
        /// Columns
        /// </summary>
        [JsonProperty(PropertyName = "columns", NullValueHandling = NullValueHandling.Ignore)]
        public List<ColumnDefinition> Columns { get; set; }

        /// <summary>
        /// Drill path
        /// </summary>
        [JsonProperty(PropertyName = "drillPath", NullValueHandling = NullValueHandling.Ignore)]
        public List<string> Drillpath { get; set; }

        /// <summary>
        /// Additional data 
        /// </summary>
        [JsonExtensionData]
        public System.Collections.Generic.IDictionary<string, JToken> _addtionalData
           = new Dictionary<string, JToken>();

        /// <summary>
        /// Constructor
        /// </summary>
        public CardEditResponse()
        {
            // Initialized so the properties are non-null even when the JSON lacks these keys.
            Drillpath = new List<string>();
            // Json.NET may fill this existing list rather than replace it when deserializing.
            Columns = new List<ColumnDefinition>();
        }
    }
}
