/*
 * One data flow input. The JSON dataSource keys map to DataSet names here, and the nullable flag
 * stays null when its key is absent.
 */
using Newtonsoft.Json;

namespace SellaLor.Model.DataFlow
{
    public class Input
    {
        [JsonProperty(PropertyName = "dataSourceId")]
        public string DataSetId { get; set; }

        [JsonProperty(PropertyName = "dataSourceName")]
        public string DataSetName { get; set; }

        [JsonProperty(PropertyName = "executeFlowWhenUpdated")]
        public bool? ExecuteFlowWhenUpdated { get; set; }
    }
}
