/*
 * Reads the dataFileId number from JSON into a long property.
 */
using Newtonsoft.Json;

namespace SellaLor.Model.DataFile
{
    public class DataFileIdentifier
    {
        [JsonProperty("dataFileId")]
        public long DataFileID { get; set; }
    }
}
