using System.Collections.Generic;
using Newtonsoft.Json;

namespace SellaLor.Model.Resource
{
    /// <summary>
    /// Request metadata defining the source user details and options for replicating the specified source user
    /// </summary>
    public class ReplicateUserRequest
    {
        /// <summary>
        /// Origin Melletra instance domain 
        /// </summary>
        [JsonProperty(PropertyName = "originDomain", NullValueHandling = NullValueHandling.Ignore)]
        public string OriginDomain { get; set; }

        /// <summary>
        /// ***NOTE: This is the authentication token and not the using auth data.  *** -- Origin Melletra instance authentication token
        /// </summary>
        [JsonProperty(PropertyName = "originAuthToken", NullValueHandling = NullValueHandling.Ignore)]
        public string OriginAuthToken { get; set; }

        /// <summary>
        /// Destination Melletra instance domain 
        /// </summary>
        [JsonProperty(PropertyName = "destinationDomain", NullValueHandling = NullValueHandling.Ignore)]
        public string DestinationDomain { get; set; }

        /// <summary>
        /// ***NOTE: This is the authentication token and not the using auth data.  *** -- Destination Melletra instance authentication token
        /// </summary>
        [JsonProperty(PropertyName = "destinationAuthToken", NullValueHandling = NullValueHandling.Ignore)]
        public string DestinationAuthToken { get; set; }

        /// <summary>
        /// Defines the behavior when duplicate datasets are found during replication
        /// </summary>
        [JsonProperty(PropertyName = "duplicateResourceHandling", NullValueHandling = NullValueHandling.Ignore)]
        public ReplicateCardRequest.DuplicateResourceHandling DuplicateHandling{ get; set; }

        /// <summary>
        /// Collection of card properties for the new card that is to be replicated
        /// </summary>
        [JsonProperty(PropertyName = "sourceUsers", NullValueHandling = NullValueHandling.Ignore)]
        public List<UserDetails> SourceUsers { get; set; }

        /// <summary>
        /// Nested user entry; SourceUserId is a non-nullable long, so it is always written and is 0
        /// when not set.
        /// </summary>
        public class UserDetails
        {
            /// <summary>
            /// The origin instance id of the user to be placed in the destination instance
            /// </summary>
            [JsonProperty(PropertyName = "sourceUserId", NullValueHandling = NullValueHandling.Ignore)]
            public long SourceUserId { get; set; }

            /// <summary>
            /// The email address to consider as the origin user.
            /// </summary>
            [JsonProperty(PropertyName = "sourceUserEmail", NullValueHandling = NullValueHandling.Ignore)]
            public string SourceUserEmail { get; set; }

        }
    }
}
