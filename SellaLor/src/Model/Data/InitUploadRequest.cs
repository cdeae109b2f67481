/*
 * Request body that starts an upload and sends only the appendId string.
 */
using Newtonsoft.Json;

namespace SellaLor.Model.Data
{
    class InitUploadRequest
    {
        [JsonProperty("appendId")]
        public string AppendId { get; set; }
    }
}
