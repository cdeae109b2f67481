using System.Collections.Generic;
using Newtonsoft.Json;

namespace SellaLor.Model.Resource
{
    /// <summary>
    /// Request metadata defining the source card details and options for replicating the specified source card
    /// </summary>
    public class ReplicateCardRequest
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
        public DuplicateResourceHandling DuplicateHandling{ get; set; }

        /// <summary>
        /// Collection of card properties for the new card that is to be replicated
        /// </summary>
        [JsonProperty(PropertyName = "sourceDetails", NullValueHandling = NullValueHandling.Ignore)]
        public List<CardDetails> SourceCardDetails { get; set; }


        /// <summary>
        /// Nested type; SyncCardRequest declares its own CardDetails, so refer to this one as
        /// ReplicateCardRequest.CardDetails.
        /// </summary>
        public class CardDetails
        {
            /// <summary>
            /// the id of the copied card.  When copying datasets the card id is the dataset id
            /// </summary>
            [JsonProperty(PropertyName = "sourceCardId", NullValueHandling = NullValueHandling.Ignore)]
            public long? SourceCardId { get; set; }

            /// <summary>
            /// The id of frame(s) where the copied card is located.
            /// </summary>
            [JsonProperty(PropertyName = "destinationPageId", NullValueHandling = NullValueHandling.Ignore)]
            public long? DestinationPageId { get; set; }

            /// <summary>
            /// The name of the copied card
            /// </summary>
            [JsonProperty(PropertyName = "sourceCardName", NullValueHandling = NullValueHandling.Ignore)]
            public string SourceCardName { get; set; }

            /// <summary>
            /// The id of the dataset copied from the source instanceAn empty string indictes the current default.
            /// </summary>
            [JsonProperty(PropertyName = "destinationDataSetId", NullValueHandling = NullValueHandling.Ignore)]
            public string DestinationDataSetId { get; set; }
        }

        /// <summary>
        /// Duplicated Resource Handling behavior values.
        /// </summary>
        public enum DuplicateResourceHandling
        {
            /// <summary>
            /// Utilizes the first domain 
            /// </summary>
            useFirst,
            /// <summary>
            /// Produces an error 
            /// </summary>
            produceError 
        }
    }
}
