/*
 * Describes a stored data file with its name, responsible user, creation time, and the
 * CurrentRevision that holds its latest content details.
 */
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace SellaLor.Model.Resource
{
    public class DataFile
    {
        [JsonProperty(PropertyName = "dataFileId", NullValueHandling = NullValueHandling.Ignore)]
        public int DataFileId { get; set; }

        [JsonProperty(PropertyName = "name", NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "responsibleUserId", NullValueHandling = NullValueHandling.Ignore)]
        public int ResponsibleUserId { get; set; }

        /// <summary>
        /// Null when the JSON omits it or sends null, because no default instance is created.
        /// </summary>
        [JsonProperty(PropertyName = "currentRevision", NullValueHandling = NullValueHandling.Ignore)]
        public CurrentRevision CurrentRevision { get; set; }

        /// <summary>
        /// Kept as the raw number with no DateTime conversion. A JSON null leaves it at 0.
        /// </summary>
        [JsonProperty(PropertyName = "datetimeCreated", NullValueHandling = NullValueHandling.Ignore)]
        public long DateTimeCreated { get; set; }

        [JsonProperty(PropertyName = "existing", NullValueHandling = NullValueHandling.Ignore)]
        public bool Existing { get; set; }
    }
}
