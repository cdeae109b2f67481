/*
 * Describes one data flow error from JSON: its code, message, action id and optional parameters.
 * Parameters, declared in the same file, holds only a propertyName.
 */
using Newtonsoft.Json;

namespace SellaLor.Model.DataFlow
{
    public class Error
    {
        [JsonProperty(PropertyName = "code")]
        public string Code { get; set; }

        [JsonProperty(PropertyName = "message")]
        public string Message { get; set; }

        [JsonProperty(PropertyName = "actionId")]
        public string ActionId { get; set; }

        /// <summary>
        /// Left out when writing if it is null, and a JSON null leaves the property unset.
        /// </summary>
        [JsonProperty(PropertyName = "parameters", NullValueHandling = NullValueHandling.Ignore)]
        public Parameters Parameters { get; set; }
    }

    public class Parameters
    {
        [JsonProperty(PropertyName = "propertyName")]
        public string PropertyName {get; set; }
    }
}
