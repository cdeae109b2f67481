/*
 * Models an account as read from or written to JSON, with its configuration entries, audit fields
 * and validity flag. Creation and modification times travel as raw longs. The JsonIgnore DateTime
 * properties convert those longs through DateTimeUnixTimestampHelpers on every access, so the long
 * fields hold the only state and the DateTime views never go out of step.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SellaLor.Model.Data;
using SellaLor.Utils;

namespace SellaLor.Model.Stream
{
    public class Account
    {
        [JsonProperty("configuration")]
        public List<AccountConfiguration> Configuration { get; set; }

        /// <summary>
        /// Derived from CreatedAtUtc on each read, so setting CreatedAtUtc is enough to change it.
        /// </summary>
        [JsonIgnore]
        public DateTime CreatedAtLocal
        {
            get
            {
                return this.CreatedAtUtc.ToLocalTime();
            }
        }

        /// <summary>
        /// Unlike Stream, the stored long is handed to the helper unscaled, and an absent
        /// "createdAt" leaves 0, which is still converted rather than mapped to DateTime.MinValue.
        /// </summary>
        [JsonIgnore]
        public DateTime CreatedAtUtc
        {
            get
            {
                return DateTimeUnixTimestampHelpers.FromUnixTimestampExtended(this.CreatedAtUtcExtended);
            }

            set
            {
                this.CreatedAtUtcExtended = DateTimeUnixTimestampHelpers.ToUnixTimestampExtended(value);
            }
        }

        [JsonProperty("createdAt")]
        public long CreatedAtUtcExtended { get; set; }

        [JsonProperty("createdBy")]
        public long CreatedBy { get; set; }

        [JsonProperty("credentialsType")]
        public string CredentialsType { get; set; }

        [JsonProperty("dataProviderType")]
        public string DataProviderType { get; set; }

        [JsonProperty("displayName")]
        public string DisplayName { get; set; }

        [JsonProperty("id")]
        public long ID { get; set; }

        [JsonIgnore]
        public DateTime ModifiedAtLocal
        {
            get
            {
                return this.ModifiedAtUtc.ToLocalTime();
            }
        }

        /// <summary>
        /// Same pattern as CreatedAtUtc: the setter writes ModifiedAtUtcExtended, which is what
        /// gets serialized.
        /// </summary>
        [JsonIgnore]
        public DateTime ModifiedAtUtc
        {
            get
            {
                return DateTimeUnixTimestampHelpers.FromUnixTimestampExtended(this.ModifiedAtUtcExtended);
            }

            set
            {
                this.ModifiedAtUtcExtended = DateTimeUnixTimestampHelpers.ToUnixTimestampExtended(value);
            }
        }

        [JsonProperty("modifiedAt")]
        public long ModifiedAtUtcExtended { get; set; }

        [JsonProperty("modifiedBy")]
        public long ModifiedBy { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("valid")]
        public bool Valid { get; set; }
    }
}
