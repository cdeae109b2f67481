/*
 * One id/name/value entry of an account's configuration list, with the value held as a string.
 */
using Newtonsoft.Json;

namespace SellaLor.Model.Stream
{
    public class AccountConfiguration
    {
        [JsonProperty("id")]
        public long ID { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("value")]
        public string Value { get; set; }
    }
}
