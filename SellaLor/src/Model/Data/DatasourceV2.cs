/*
 * Describes a data source read from JSON, storing each time as the raw number from the payload and
 * computing DateTime views from it on every read. The conversions go through
 * DateTimeUnixTimestampHelpers, and the Local views call ToLocalTime on the UTC ones, so only the
 * raw numbers are serialized. The nested Properties class carries an import id and a Formulas
 * object, and DatasourceV2Root wraps one instance under a dataSource key. Equality and hashing use
 * Id alone.
 */
using SellaLor.Utils;
using Newtonsoft.Json;
using System;

namespace SellaLor.Model.Data
{
    public class DatasourceV2
    {
        public class Properties
        {
            /// <summary>
            /// Creates an empty Formulas, so formulas is not null unless the JSON or a caller sets
            /// it to null.
            /// </summary>
            public Properties()
            {
                formulas = new Formulas();
            }

            public string importId { get; set; }

            public Formulas formulas { get; set; }
        }

        public class DatasourceV2Root
        {
            [JsonProperty(PropertyName = "dataSource")]
            public DatasourceV2 DataSource { get; set; }
        }

        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "displayType")]
        public string DisplayType { get; set; }

        [JsonProperty(PropertyName = "dataProviderType")]
        public string DataProviderType { get; set; }

        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        [JsonProperty(PropertyName = "owner", NullValueHandling = NullValueHandling.Ignore)]
        public Datasource.OwnerDetail Owner { get; set; }

        /// <summary>
        /// The setter writes the converted value back into CreatedUnixTimestampExtendedUtc, so that
        /// long is the only stored state.
        /// </summary>
        [JsonIgnore]
        public DateTime CreatedDateTimeUtc
        {
            get
            {
                return DateTimeUnixTimestampHelpers.FromUnixTimestampExtended(
                    CreatedUnixTimestampExtendedUtc);
            }
            set
            {
                CreatedUnixTimestampExtendedUtc =
                    DateTimeUnixTimestampHelpers.ToUnixTimestampExtended(value);
            }
        }

        [JsonIgnore]
        public DateTime CreatedDateTimeLocal
        {
            get
            {
                return CreatedDateTimeUtc.ToLocalTime();
            }
        }

        /// <summary>
        /// This is not nullable, so when created is missing from the JSON it stays 0, and
        /// CreatedDateTimeUtc then converts 0 instead of reporting no value.
        /// </summary>
        [JsonProperty(PropertyName = "created")]
        public long CreatedUnixTimestampExtendedUtc { get; set; }

        /// <summary>
        /// A missing lastTouched stays null through both the UTC view and the Local view instead of
        /// becoming a default date.
        /// </summary>
        [JsonIgnore]
        public DateTime? LastTouchedDateTimeUtc
        {
            get
            {
                return LastTouchedUnixTimestampExtendedUtc == null ? (DateTime?)null :
                    DateTimeUnixTimestampHelpers.FromUnixTimestampExtended(
                    (long)LastTouchedUnixTimestampExtendedUtc);
            }
        }

        [JsonIgnore]
        public DateTime? LastUpdatedDateTimeUtc
        {
            get
            {
                return LastUpdatedUnixTimestampExtendedUtc == null ? (DateTime?)null :
                    DateTimeUnixTimestampHelpers.FromUnixTimestampExtended(
                    (long)LastUpdatedUnixTimestampExtendedUtc);
            }
        }

        [JsonIgnore]
        public DateTime? LastTouchedDateTimeLocal
        {
            get
            {
                return LastTouchedDateTimeUtc == null ? (DateTime?)null :
                    ((DateTime)LastTouchedDateTimeUtc).ToLocalTime();
            }
        }

        [JsonIgnore]
        public DateTime? LastUpdatedDateTimeLocal
        {
            get
            {
                return LastUpdatedDateTimeUtc == null ? (DateTime?)null :
                    ((DateTime)LastUpdatedDateTimeUtc).ToLocalTime();
            }
        }

        [JsonProperty(PropertyName = "lastTouched", NullValueHandling = NullValueHandling.Ignore)]
        public long? LastTouchedUnixTimestampExtendedUtc { get; set; }

        [JsonProperty(PropertyName = "lastUpdated", NullValueHandling = NullValueHandling.Ignore)]
        public long? LastUpdatedUnixTimestampExtendedUtc { get; set; }

        [JsonProperty(PropertyName = "updateFrequency")]
        public int UpdateFrequency { get; set; }

        [JsonProperty(PropertyName = "rowCount")]
        public long RowCount { get; set; }

        [JsonProperty(PropertyName = "columnCount")]
        public long ColumnCount { get; set; }

        [JsonProperty(PropertyName = "cardInfo", NullValueHandling = NullValueHandling.Ignore)]
        public Datasource.CardDetail CardInfo { get; set; }

        [JsonProperty(PropertyName = "properties", NullValueHandling = NullValueHandling.Ignore)]
        public DatasourceV2.Properties DataSetProperties { get; set; }

        [JsonProperty(PropertyName = "validConfiguration")]
        public bool ValidConfiguration { get; set; }

        [JsonProperty(PropertyName = "validAccount")]
        public bool ValidAccount { get; set; }

        [JsonProperty(PropertyName = "adc")]
        public bool ADC { get; set; }

        [JsonProperty(PropertyName = "permissions")]
        public string Permissions { get; set; }

        /// <summary>
        /// Matches on Id only. The is test also accepts a DatasourceV3, so a V2 and a V3 with the
        /// same Id are equal, and two instances whose Ids are both null also compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is DatasourceV2))
            {
                return false;
            }

            return ((DatasourceV2)obj).Id == this.Id;
        }

        /// <summary>
        /// Consistent with Equals because both use only Id. Id must be set before an instance is
        /// hashed, since a null Id makes this call throw NullReferenceException.
        /// </summary>
        public override int GetHashCode()
        {
            return this.Id.GetHashCode();
        }
    }
}
