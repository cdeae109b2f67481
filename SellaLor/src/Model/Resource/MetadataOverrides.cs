using System.Collections.Generic;
using Newtonsoft.Json;

namespace SellaLor.Model.Resource
{

    /// <summary>
    /// Overrides for cards from data sections of the publication group metadata override request.
    /// </summary>
    public class Overrides
    {
        // Font size
        [JsonProperty(PropertyName = "font_size", NullValueHandling = NullValueHandling.Ignore)]
        public string FontSize { get; set; }

        // Legend position
        [JsonProperty(PropertyName = "details_legend_position", NullValueHandling = NullValueHandling.Ignore)]
        public string DetailsLegendPosition { get; set; }
    }

    /// <summary>
    /// Component from data sections of the publication group metadata override request.
    /// </summary>
    public class Component
    {

        // the component id within the group
        [JsonProperty(PropertyName = "component", NullValueHandling = NullValueHandling.Ignore)]
        public string ComponentId { get; set; }

        // Chart type to use
        [JsonProperty(PropertyName = "chartType", NullValueHandling = NullValueHandling.Ignore)]
        public string ChartType { get; set; }

        // Overrides
        [JsonProperty(PropertyName = "overrides", NullValueHandling = NullValueHandling.Ignore)]
        public Overrides Overrides { get; set; }
    }

    /// <summary>
    /// Metadata override for publication group creation.
    /// </summary>
    public class MetadataOverrides
    {
        /// <summary>
        /// Components for the publication group
        /// </summary>
        [JsonProperty(PropertyName = "components", NullValueHandling = NullValueHandling.Ignore)]
        public List<Component> Components { get; set; }
    }
}
