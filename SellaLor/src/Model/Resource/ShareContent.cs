/*
 * Builds a share request body that lists resources, recipients and a message. The nested Resources
 * and Recipients types give each entry a type and an id.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace SellaLor.Model.Resource
{
    public class ShareContent
    {
        /// <summary>
        /// These properties have no NullValueHandling, so unset values are written as explicit JSON
        /// nulls rather than left out.
        /// </summary>
        [JsonProperty(PropertyName = "resources")]
        public List<Resources> _Resources { get; set; }

        [JsonProperty(PropertyName = "recipients")]
        public List<Recipients> _Recipients { get; set; }

        [JsonProperty(PropertyName = "message")]
        public String Message { get; set; }

        public class Resources
        {
            [JsonProperty(PropertyName = "type")]
            public String Type { get; set; }

            [JsonProperty(PropertyName = "id")]
            public String ID { get; set; }
        }

        public class Recipients
        {
            [JsonProperty(PropertyName = "type")]
            public String Type { get; set; }

            /// <summary>
            /// Recipient ids are ints while resource ids are strings, so the two entry types are
            /// not interchangeable.
            /// </summary>
            [JsonProperty(PropertyName = "id")]
            public int ID { get; set; }
        }
    }
}
