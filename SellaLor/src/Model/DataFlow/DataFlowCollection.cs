/*
 * A page of data flows: the onboardFlows array maps to DataFlows and metaData to the paging info.
 * Null values are skipped when writing and ignored when reading.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace SellaLor.Model.DataFlow
{
    public class DataFlowCollection
    {
        [JsonProperty(PropertyName = "metaData", NullValueHandling = NullValueHandling.Ignore)]
        public MetaData MetaData { get; set; }

        [JsonProperty(PropertyName = "onboardFlows", NullValueHandling = NullValueHandling.Ignore)]
        public List<OnboardFlow> DataFlows { get; set; }
    }
}
