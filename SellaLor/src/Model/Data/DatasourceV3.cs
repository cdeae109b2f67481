/*
 * Extends DatasourceV2 with account, stream, import, state and scheduling fields read from the
 * same JSON. It adds two more raw timestamps whose UTC and Local views are computed on read, in
 * the same way as the base class's LastTouched views.
 */
using System;
using Newtonsoft.Json;
using SellaLor.Utils;
using SellaLor.Model.Stream;

namespace SellaLor.Model.Data
{
    /// <summary>
    /// The base Equals and GetHashCode are inherited, so instances still compare by Id only.
    /// </summary>
    public class DatasourceV3 : DatasourceV2
    {
        [JsonProperty("accountId")]
        public Int64? AccountId { get; set; }

        /// <summary>
        /// Null when dataLastUpdated is absent. Otherwise the value goes through the same helper as
        /// the base timestamps, and DataLastUpdatedDateTimeLocal applies ToLocalTime on top.
        /// </summary>
        [JsonIgnore]
        public DateTime? DataLastUpdatedDataTimeUtc
        {
            get
            {
                return DataLastUpdatedExtendedUtc == null ? (DateTime?)null :
                    DateTimeUnixTimestampHelpers.FromUnixTimestampExtended((long)DataLastUpdatedExtendedUtc);
            }
        }

        [JsonIgnore]
        public DateTime? DataLastUpdatedDateTimeLocal
        {
            get
            {
                return DataLastUpdatedDataTimeUtc == null ? (DateTime?)null :
                    ((DateTime)DataLastUpdatedDataTimeUtc).ToLocalTime();
            }
        }

        [JsonProperty("dataLastUpdated")]
        public Int64? DataLastUpdatedExtendedUtc { get; set; }

        /// <summary>
        /// Raw value behind ExternalDataLastUpdatedDateTimeUtc and its Local view. The JSON key is
        /// externalDataLastUpdated despite the member's spelling.
        /// </summary>
        [JsonProperty("externalDataLastUpdated")]
        public Int64? ExteneralDataLastUpdatedExtendedUtc { get; set; }

        [JsonIgnore]
        public DateTime? ExternalDataLastUpdatedDateTimeLocal
        {
            get
            {
                return ExternalDataLastUpdatedDateTimeUtc == null ? (DateTime?)null :
                    ((DateTime)ExternalDataLastUpdatedDateTimeUtc).ToLocalTime();
            }
        }

        [JsonIgnore]
        public DateTime? ExternalDataLastUpdatedDateTimeUtc
        {
            get
            {
                return ExteneralDataLastUpdatedExtendedUtc == null ? (DateTime?)null :
                    DateTimeUnixTimestampHelpers.FromUnixTimestampExtended((long)ExteneralDataLastUpdatedExtendedUtc);
            }
        }

        /// <summary>
        /// These members set no NullValueHandling, so null values are written out as JSON null.
        /// </summary>
        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("messageCode")]
        public Int32? MessageCode { get; set; }

        [JsonProperty("nextUpdate")]
        public Int64? NextUpdate { get; set; }

        [JsonProperty("onboardImportId")]
        public Int64? OnboardImportId { get; set; }

        [JsonProperty("phase")]
        public OnboardImportPhase Phase { get; set; }

        [JsonProperty("state")]
        public OnboardImportState State { get; set; }

        [JsonProperty("streamId")]
        public Int64? StreamId { get; set; }

        [JsonProperty("tags")]
        public string Tags { get; set; }

        [JsonProperty("transportType")]
        public TransportType TransportType { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("userDefinedType")]
        public string UserDefinedType { get; set; }
    }
}
