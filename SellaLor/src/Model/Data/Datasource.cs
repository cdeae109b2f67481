/*
 * Describes one data source as read from JSON. The created, lastTouched and lastUpdated times are
 * kept as raw numeric timestamps, with DateTime views converted through
 * DateTimeUnixTimestampHelpers on each read. The local views call ToLocalTime on the UTC views,
 * and only CreatedDateTimeUtc has a setter, which writes back to the raw field. Equality and
 * hashing use Id alone, so two instances with the same Id count as the same item in sets and
 * dictionaries.
 */
using SellaLor.Utils;
using Newtonsoft.Json;
using System;

namespace SellaLor.Model.Data
{
    public class Datasource
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "displayType")]
        public string DisplayType { get; set; }

        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        [JsonProperty(PropertyName = "owner")]
        public OwnerDetail Owner { get; set; }

        /// <summary>
        /// A non-nullable long, so a missing "created" key leaves 0, which CreatedDateTimeUtc then
        /// converts like any other value.
        /// </summary>
        [JsonProperty(PropertyName = "created")]
        public long CreatedUnixTimestampExtendedUtc { get; set; }

        /// <summary>
        /// Nullable, so a missing or null value gives a null LastTouchedDateTimeUtc instead of a
        /// converted 0; lastUpdated works the same way.
        /// </summary>
        [JsonProperty(PropertyName = "lastTouched")]
        public long? LastTouchedUnixTimestampExtendedUtc { get; set; }

        [JsonProperty(PropertyName = "lastUpdated")]
        public long? LastUpdatedUnixTimestampExtendedUtc { get; set; }

        [JsonProperty(PropertyName = "rowCount")]
        public long RowCount { get; set; } // long int

        [JsonProperty(PropertyName = "columnCount")]
        public long ColumnCount { get; set; }

        [JsonProperty(PropertyName = "cardInfo")]
        public CardDetail CardInfo { get; set; }

        [JsonProperty(PropertyName = "dataProviderType")]
        public string DataProviderType { get; set; }



        /// <summary>
        /// Reads and writes through CreatedUnixTimestampExtendedUtc, so the numeric field stays the
        /// only stored value and is what gets serialized.
        /// </summary>
        [JsonIgnore]
        public DateTime CreatedDateTimeUtc
        {
            get
            {
                return DateTimeUnixTimestampHelpers.FromUnixTimestampExtended(CreatedUnixTimestampExtendedUtc);
            }
            set
            {
                CreatedUnixTimestampExtendedUtc = DateTimeUnixTimestampHelpers.ToUnixTimestampExtended(value);
            }
        }

        /// <summary>
        /// Returns null when no timestamp was received; there is no setter.
        /// </summary>
        [JsonIgnore]
        public DateTime? LastTouchedDateTimeUtc
        {
            get
            {
                if (LastTouchedUnixTimestampExtendedUtc.HasValue)
                {
                    return DateTimeUnixTimestampHelpers.FromUnixTimestampExtended(LastTouchedUnixTimestampExtendedUtc.Value);
                }
                return null;
            }
        }

        [JsonIgnore]
        public DateTime? LastUpdatedDateTimeUtc
        {
            get
            {
                if (LastUpdatedUnixTimestampExtendedUtc.HasValue)
                {
                    return DateTimeUnixTimestampHelpers.FromUnixTimestampExtended(LastUpdatedUnixTimestampExtendedUtc.Value);
                }
                return null;
            }
        }

        /// <summary>
        /// Converts on every read, using the machine's current time zone setting.
        /// </summary>
        [JsonIgnore]
        public DateTime CreatedDateTimeLocal
        {
            get
            {
                return CreatedDateTimeUtc.ToLocalTime();
            }
        }

        [JsonIgnore]
        public DateTime? LastTouchedDateTimeLocal
        {
            get
            {
                // The null-conditional call keeps a missing timestamp null instead of converting
                // it.
                return LastTouchedDateTimeUtc?.ToLocalTime();
            }
        }

        [JsonIgnore]
        public DateTime? LastUpdatedDateTimeLocal
        {
            get
            {
                return LastUpdatedDateTimeUtc?.ToLocalTime();
            }
        }

        public class CardDetail
        {
            [JsonProperty(PropertyName = "cardCount")]
            public long CardCount { get; set; }
            [JsonProperty(PropertyName = "cardViewCount")]
            public long CardViewCount { get; set; }
        }

        /// <summary>
        /// Id is nullable so a missing owner id stays null; ToString returns Name.
        /// </summary>
        public class OwnerDetail
        {
            [JsonProperty(PropertyName = "id")]
            public long? Id { get; set; }
            [JsonProperty(PropertyName = "name")]
            public string Name { get; set; }
            public override String ToString()
            {
                return Name;
            }
        }

        /// <summary>
        /// Any object that is not a Datasource, null included, is unequal; otherwise only the Id
        /// strings are compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!((Object)obj is Datasource))
            {
                return false;
            }
            return ((Datasource)obj).Id == this.Id;
        }

        /// <summary>
        /// Hashes Id alone so that it agrees with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }


}
