/*
 * JSON model pairing an error category with a message describing an abort.
 */
using Newtonsoft.Json;

namespace SellaLor.Model.Stream
{
    public class AbortReason
    {
        /// <summary>
        /// Deserialization keeps FRAMEWORK unless the JSON carries a "category" value.
        /// </summary>
        public AbortReason()
        {
            this.ErrorCategory = ErrorCategories.FRAMEWORK;
        }

        [JsonProperty("category")]
        public ErrorCategories ErrorCategory { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }
    }
}
