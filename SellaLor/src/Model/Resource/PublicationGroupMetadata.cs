using System.ComponentModel;
using Newtonsoft.Json;

namespace SellaLor.Model.Resource
{
    /// <summary>
    /// Chart metadata.
    /// </summary>
    public class PublicationGroupMetadata
    {

        // the chart is using sampleData or live data
        [JsonProperty(PropertyName = "usingSampleData", NullValueHandling = NullValueHandling.Ignore)]
        public string UsingSampleData { get; set; }

        // The chart version
        [JsonProperty(PropertyName = "chartVersion", NullValueHandling = NullValueHandling.Ignore)]
        public string ChartVersion { get; set; }

        //  The default date grain.
        [JsonProperty(PropertyName = "defaultDateGrain", NullValueHandling = NullValueHandling.Ignore)]
        public string DefaultDateGrain { get; set; }

        // Label for the current data. e.g.this year
        [JsonProperty(PropertyName = "currentLabel", NullValueHandling = NullValueHandling.Ignore)]
        public string CurrentLabel { get; set; }

        // The goal for this chart
        [JsonProperty(PropertyName = "goal", NullValueHandling = NullValueHandling.Ignore)]
        public string Goal { get; set; }

        // The data type
        [JsonProperty(PropertyName = "dataType", NullValueHandling = NullValueHandling.Ignore)]
        public string DataType { get; set; }

        // Formulas used
        [JsonProperty(PropertyName = "formulas", NullValueHandling = NullValueHandling.Ignore)]
        public string Formulas { get; set; }

        // Any column formatting applied
        [JsonProperty(PropertyName = "columnFormats", NullValueHandling = NullValueHandling.Ignore)]
        public string ColumnFormats { get; set; }

        // Indicates that the all time checkbox in the Data tab has been clciked.
        [JsonProperty(PropertyName = "allTime", NullValueHandling = NullValueHandling.Ignore)]
        public string AllTime { get; set; }

        // Column name aliases
        [JsonProperty(PropertyName = "columnAliases", NullValueHandling = NullValueHandling.Ignore)]
        public string ColumnAliases { get; set; }

        // An optional update frequency
        [JsonProperty(PropertyName = "updateFrequency", NullValueHandling = NullValueHandling.Ignore)]
        public string UpdateFrequency { get; set; }

        // The title of the chart
        [JsonProperty(PropertyName = "title", NullValueHandling = NullValueHandling.Ignore)]
        public string Title { get; set; }


        // The number format for the Summary Number card
        [JsonProperty(PropertyName = "SummaryNumberFormat", NullValueHandling = NullValueHandling.Ignore)]
        public string SummaryNumberFormat { get; set; }

        // The current method applied to the chart
        [JsonProperty(PropertyName = "currentMethod", NullValueHandling = NullValueHandling.Ignore)]
        public string CurrentMethod { get; set; }


        // Description added in the Summary tab
        [JsonProperty(PropertyName = "description", NullValueHandling = NullValueHandling.Ignore)]
        public string Description { get; set; }

        // The history id
        [JsonProperty(PropertyName = "historyId", NullValueHandling = NullValueHandling.Ignore)]
        public string HistoryId { get; set; }

        // The chart type, bar, line, table, etc.
        [JsonProperty(PropertyName = "chartType", NullValueHandling = NullValueHandling.Ignore)]
        public string ChartType { get; set; }

        // Chart calendar included in a year over year chart
        [JsonProperty(PropertyName = "calendar", NullValueHandling = NullValueHandling.Ignore)]
        public string Calendar { get; set; }

        /// <summary>
        /// Kept as a string, like every field here, so the flag passes through exactly as sent
        /// rather than being parsed as a bool.
        /// </summary>
        [JsonProperty(PropertyName = "hasDrillChildren", NullValueHandling = NullValueHandling.Ignore)]
        public string HasDrillChildren{ get; set; }

        /// <summary>
        /// Omitted from the JSON when null, like the other fields of this class.
        /// </summary>
        [JsonProperty(PropertyName = "kpiType", NullValueHandling = NullValueHandling.Ignore)]
        public string KpiType { get; set; }
    }
}
