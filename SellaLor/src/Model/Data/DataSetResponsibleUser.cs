/*
 * Carries a single responsible user id as the JSON member responsibleUserId.
 */
using Newtonsoft.Json;

namespace SellaLor.Model.Data
{
    public class DataSetResponsibleUser
    {
        [JsonProperty(PropertyName = "responsibleUserId", NullValueHandling = NullValueHandling.Ignore)]
        public long ResponsibleUserId { get; set; }
    }
}
