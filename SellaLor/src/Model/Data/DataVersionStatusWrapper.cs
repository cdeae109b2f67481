/*
 * Unwraps a JSON body that holds its DataVersionStatus object under the "status" key.
 */
using Newtonsoft.Json;

namespace SellaLor.Model.Data
{
    public class DataVersionStatusWrapper
    {
        [JsonProperty(PropertyName = "status")]
        public DataVersionStatus Status { get; set; }
    }
}
