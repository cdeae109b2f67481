/*
 * Maps an owner's "key" and "display" values; ToString returns the display name.
 */
using System;
using Newtonsoft.Json;

namespace SellaLor.Model.Data
{
    public class DataSetOwner
    {
        [JsonProperty(PropertyName = "key")]
        public string UserId { get; set; }
        [JsonProperty(PropertyName = "display")]
        public string UserName { get; set; }

        public override String ToString()
        {
            return UserName;
        }
    }
}
