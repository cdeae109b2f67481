/*
 * Describes a connection provider read from JSON: the provider's key, name and authentication
 * scheme, plus a list of accounts with identity, validity and expiry fields. Expiry arrives as a
 * raw tick count. Two read-only properties derive UTC and local DateTime values from that count
 * each time they are read, and store nothing.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SellaLor.Model.Data
{
    public class ConnectionProvider
    {
        [JsonProperty("key")]
        public string Key { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("authenticationScheme")]
        public string AuthenticationScheme { get; set; }

        [JsonProperty("accounts")]
        public List<Account> Accounts { get; set; }

        public class Account
        {
            [JsonProperty("id")]
            public int Id { get; set; }

            [JsonProperty("name")]
            public string Name { get; set; }

            [JsonProperty("userId")]
            public Int64 UserId { get; set; }

            [JsonProperty("displayName")]
            public string DisplayName { get; set; }

            [JsonProperty("dataProviderType")]
            public string DataProviderType { get; set; }

            [JsonProperty("valid")]
            public bool Valid { get; set; }

            /// <summary>
            /// Nullable, so a missing or null expired member leaves it null, unlike Valid, which
            /// falls back to false.
            /// </summary>
            [JsonProperty("expired")]
            public bool? Expired { get; set; }

            /// <summary>
            /// Count of ticks since one January 0001 (DateTime.UtcNow.Ticks property value)
            /// </summary>
            [JsonProperty("dateOfExpiration")]
            public Int64? DateOfExpirationTicCount { get; set; }

            /// <summary>
            /// Not returned by SellaLor. Based off the DateOfExpirationTicCount value.
            /// </summary>
            [JsonIgnore]
            public DateTime? DateOfExpirationUTC
            {
                get
                {
                    // A null tick count gives a null result instead of a DateTime. Each tick is
                    // 100 nanoseconds, so 864,000,000,000 ticks is one day past DateTime.MinValue.
                    if(DateOfExpirationTicCount.HasValue)
                    {
                        // The constructed value has Kind Unspecified, not Utc. A count outside the
                        // DateTime tick range makes this constructor throw
                        // ArgumentOutOfRangeException.
                        return new DateTime(DateOfExpirationTicCount.Value);    
                    }
                    return null;
                }
            }

            /// <summary>
            /// Not returned by SellaLor. Computed off the UTC date (DateOfExpirationUTC) converter to local time. 
            /// </summary>
            [JsonIgnore]
            public DateTime? DateOfExpirationLocal
            {
                get
                {
                    if (this.DateOfExpirationUTC.HasValue)
                    {
                        // ToLocalTime treats an Unspecified value as UTC and shifts it by the
                        // host's offset, so the result depends on the machine's time zone.
                        return this.DateOfExpirationUTC.Value.ToLocalTime();
                    }
                    return null;
                }
            }

            [JsonProperty("dataSourceCount")]
            public Int64 DataSourceCount { get; set; }

            [JsonProperty("daysToExpiry")]
            public long? DaysToExpiry { get; set; }
        }

    }
}
