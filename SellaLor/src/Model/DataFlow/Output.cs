/*
 * One data flow output: the flow id and the target data set. Here onboardFlowId is a string, while
 * LastExecution and OnboardFlowVersion read it as an int.
 */
using Newtonsoft.Json;

namespace SellaLor.Model.DataFlow
{
    public class Output
    {
        [JsonProperty(PropertyName = "onboardFlowId")]
        public string DataFlowId { get; set; }

        [JsonProperty(PropertyName = "dataSourceId")]
        public string DataSetId { get; set; }

        [JsonProperty(PropertyName = "dataSourceName")]
        public string DataSetName { get; set; }
    }
}
