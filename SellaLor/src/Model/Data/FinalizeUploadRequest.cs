/*
 * Request body for finalizing an upload: an action string plus an index flag.
 */
using Newtonsoft.Json;
using System;

namespace SellaLor.Model.Data
{
    class FinalizeUploadRequest
    {
        [JsonProperty("action")]
        public string Action { get; set; }

        /// <summary>
        /// The property has only a getter, so Newtonsoft writes "index": true into every request
        /// and ignores any value on read.
        /// </summary>
        [JsonProperty("index")]
        public bool Index
        {
            get
            {
                // Always want to index the dataset
                return true;
            }
        }
    }
}
