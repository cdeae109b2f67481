/*
 * Groups string fields named salt, initVector, publicKey, rosetta, algorithm and passwordHash with
 * a data source ID and optional owner, creator and agent IDs.
 */
using Newtonsoft.Json;

namespace SellaLor.Model.User
{
    public class UserDataKey
    {
        [JsonProperty("ownerId")]
        public long? OwnerId { get; set; }

        [JsonProperty("createdByUserId")]
        public long? CreatedByUserId { get; set; }

        [JsonProperty("agentId")]
        public long? AgentId { get; set; }

        [JsonProperty("dataSourceId")]
        public string DataSourceId { get; set; }

        [JsonProperty("salt")]
        public string Salt { get; set; }

        [JsonProperty("initVector")]
        public string InitVector { get; set; }

        [JsonProperty("publicKey")]
        public string PublicKey { get; set; }

        [JsonProperty("rosetta")]
        public string Rosetta { get; set; }

        [JsonProperty("algorithm")]
        public string Algorithm { get; set; }

        [JsonProperty("passwordHash")]
        public string PasswordHash { get; set; }

        public UserDataKey() { }

        /// <summary>
        /// Sets every field except CreatedByUserId and AgentId, which stay null and, having no null
        /// handling of their own, are written to JSON as nulls by default.
        /// </summary>
        public UserDataKey(long? ownerId, string dataSourceId, string salt, string initVector, string publicKey, string rosetta, string algorithm, string passwordHash)
        {
            OwnerId = ownerId;
            DataSourceId = dataSourceId;
            Salt = salt;
            InitVector = initVector;
            PublicKey = publicKey;
            Rosetta = rosetta;
            Algorithm = algorithm;
            PasswordHash = passwordHash;
        }
    }
}
