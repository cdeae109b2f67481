/*
 * Agent record as exchanged in JSON, with each property mapped to a camelCase field name. Its
 * three timestamps are held only as long values. The paired DateTime properties are JsonIgnore
 * views that convert through DateTimeUnixTimestampHelpers on every get and set, so the long is the
 * single stored value and the DateTime is never cached apart from it.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace SellaLor.Model.Agent
{
    public class Agent
    {
        [JsonProperty(PropertyName = "id")]
        public long Id { get; set; }

        [JsonProperty(PropertyName = "ownerId")]
        public long OwnerId { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "ipAddress")]
        public string IPAddress { get; set; }

        [JsonProperty(PropertyName = "localAccount")]
        public string LocalAccount { get; set; }

        /// <summary>
        /// Raw wire value for the start time; work through StartedDateTimeUtc to handle it as a
        /// DateTime.
        /// </summary>
        [JsonProperty(PropertyName = "started")]
        public long StartedUnixTimestampExtendedUtc { get; set; }
        /// <summary>
        /// Setting this overwrites StartedUnixTimestampExtendedUtc, and each read converts the
        /// current long again, so the two can never disagree.
        /// </summary>
        [JsonIgnore]
        public DateTime StartedDateTimeUtc
        {
            get { return Utils.DateTimeUnixTimestampHelpers.FromUnixTimestampExtended(StartedUnixTimestampExtendedUtc); }
            set { StartedUnixTimestampExtendedUtc = Utils.DateTimeUnixTimestampHelpers.ToUnixTimestampExtended(value); }
        }

        [JsonProperty(PropertyName = "created")]
        public long CreatedUnixTimestampExtendedUtc { get; set; }
        [JsonIgnore]
        public DateTime CreatedDateTimeUtc
        {
            get { return Utils.DateTimeUnixTimestampHelpers.FromUnixTimestampExtended(CreatedUnixTimestampExtendedUtc); }
            set { CreatedUnixTimestampExtendedUtc = Utils.DateTimeUnixTimestampHelpers.ToUnixTimestampExtended(value); }
        }

        [JsonProperty(PropertyName = "lastCheckin")]
        public long LastCheckinUnixTimestampExtendedUtc { get; set; }
        [JsonIgnore]
        public DateTime LastCheckinDateTimeUtc
        {
            get { return Utils.DateTimeUnixTimestampHelpers.FromUnixTimestampExtended(LastCheckinUnixTimestampExtendedUtc); }
            set { LastCheckinUnixTimestampExtendedUtc = Utils.DateTimeUnixTimestampHelpers.ToUnixTimestampExtended(value); }
        }

        [JsonProperty(PropertyName = "publicKey")]
        public string PublicKey { get; set; }

        /// <summary>
        /// No initializer, so these lists stay null when the JSON field is absent; check before
        /// iterating.
        /// </summary>
        [JsonProperty(PropertyName = "dsnCollection")]
        public List<string> DSNs { get; set; }

        [JsonProperty(PropertyName = "driverCollection")]
        public List<string> Drivers { get; set; }

        [JsonProperty(PropertyName = "address")]
        public string Address { get; set; }

        /// <summary>
        /// Held as separate strings beside PublicKey; nothing in this class derives one from the
        /// others or checks that they match.
        /// </summary>
        [JsonProperty(PropertyName = "publicKeyModulus")]
        public string PublicKeyModulus { get; set; }

        [JsonProperty(PropertyName = "publicKeyExponent")]
        public string PublicKeyExponent { get; set; }
    }
}
