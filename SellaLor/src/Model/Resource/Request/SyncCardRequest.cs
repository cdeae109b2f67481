using System.Collections.Generic;
using Newtonsoft.Json;

namespace SellaLor.Model.Resource.Request
{
    /// <summary>
    /// Request to sync existing cards between an origin instance and a destination instance.
    /// </summary>
    public class SyncCardRequest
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
        /// Collection of card properties for the new card that is to be synced
        /// </summary>
        [JsonProperty(PropertyName = "syncDetails", NullValueHandling = NullValueHandling.Ignore)]
        public List<CardDetails> SyncCardDetails { get; set; }


        /// <summary>
        /// Distinct from ReplicateCardRequest.CardDetails; this one pairs an origin card id with a
        /// destination card id.
        /// </summary>
        public class CardDetails
        {
            /// <summary>
            /// the id of the origin card used for syncing
            /// </summary>
            [JsonProperty(PropertyName = "originCardId", NullValueHandling = NullValueHandling.Ignore)]
            public long? OriginCardId { get; set; }

            /// <summary>
            /// The id of the destination instance card used for syncing
            /// </summary>
            [JsonProperty(PropertyName = "destinationCardId", NullValueHandling = NullValueHandling.Ignore)]
            public long? DestinationCardId { get; set; }
        }
    }
}
