/*
 * Describes the current stored revision of a data file: where its content lives, its size, upload
 * details and hashes. DataFile embeds it as its currentRevision value.
 */
using Newtonsoft.Json;

namespace SellaLor.Model.Resource
{
    public class CurrentRevision
    {
        [JsonProperty(PropertyName = "dataFileRevisionId", NullValueHandling = NullValueHandling.Ignore)]
        public int DataFileRevisionId { get; set; }

        [JsonProperty(PropertyName = "dataFileId", NullValueHandling = NullValueHandling.Ignore)]
        public int DataFileId { get; set; }

        [JsonProperty(PropertyName = "description", NullValueHandling = NullValueHandling.Ignore)]
        public string Description { get; set; }

        [JsonProperty(PropertyName = "contentType", NullValueHandling = NullValueHandling.Ignore)]
        public string ContentType { get; set; }

        [JsonProperty(PropertyName = "bucket", NullValueHandling = NullValueHandling.Ignore)]
        public string Bucket { get; set; }

        [JsonProperty(PropertyName = "locationKey", NullValueHandling = NullValueHandling.Ignore)]
        public string LocationKey { get; set; }

        [JsonProperty(PropertyName = "uploadUserId", NullValueHandling = NullValueHandling.Ignore)]
        public int UploadUserId { get; set; }

        /// <summary>
        /// Declared as int, so the incoming number must fit in an int. A JSON value above
        /// 2,147,483,647 makes Json.NET fail to read the whole object.
        /// </summary>
        [JsonProperty(PropertyName = "sizeBytes", NullValueHandling = NullValueHandling.Ignore)]
        public int SizeBytes { get; set; }

        /// <summary>
        /// Like SizeBytes, this value must fit in an int for the object to be read.
        /// </summary>
        [JsonProperty(PropertyName = "uploadTimeMillis", NullValueHandling = NullValueHandling.Ignore)]
        public int UploadTimeMillis { get; set; }

        /// <summary>
        /// Kept as text exactly as received. Nothing here computes or checks the hash.
        /// </summary>
        [JsonProperty(PropertyName = "md5Hash", NullValueHandling = NullValueHandling.Ignore)]
        public string MD5Hash { get; set; }

        /// <summary>
        /// Typed as object, so Json.NET keeps whatever token arrives. A number or string becomes
        /// its .NET value, and an object or array becomes a JObject or JArray.
        /// </summary>
        [JsonProperty(PropertyName = "datetimeDeleted", NullValueHandling = NullValueHandling.Ignore)]
        public object DateTimeDeleted { get; set; }

        /// <summary>
        /// Raw number with no DateTime conversion here, unlike the lastModified values of the
        /// summary classes.
        /// </summary>
        [JsonProperty(PropertyName = "datetimeUploaded", NullValueHandling = NullValueHandling.Ignore)]
        public long DateTimeUploaded { get; set; }

        [JsonProperty(PropertyName = "scanState", NullValueHandling = NullValueHandling.Ignore)]
        public string ScanState { get; set; }

        /// <summary>
        /// Like MD5Hash, this hash is stored only as received text.
        /// </summary>
        [JsonProperty(PropertyName = "sha256HashValue", NullValueHandling = NullValueHandling.Ignore)]
        public string SHA256HashValue { get; set; }
    }
}
