using System.Collections.Generic;
using System.Drawing;
using Newtonsoft.Json;

namespace SellaLor.Model.Resource
{
    /// <summary>
    /// A rendered chart card (parts=image,summary). Image always exists so callers can set its
    /// Bitmap straight away.
    /// </summary>
    public class CardImage
    {
        public CardImage()
        {
            Image = new CardImageData();
        }

        [JsonProperty(PropertyName = "image", NullValueHandling = NullValueHandling.Ignore)]
        public CardImageData Image { get; set; }

        [JsonProperty(PropertyName = "summary", NullValueHandling = NullValueHandling.Ignore)]
        public Summary Summary { get; set; }
    }

    /// <summary>
    /// Data is the base64 PNG the service sends; Bitmap is the decoded image.
    /// </summary>
    public class CardImageData
    {
        [JsonProperty(PropertyName = "data", NullValueHandling = NullValueHandling.Ignore)]
        public string Data { get; set; }

        [JsonIgnore]
        public Bitmap Bitmap { get; set; }
    }

    /// <summary>
    /// Summary of a card (parts=summary).
    /// </summary>
    public class SummaryValue
    {
        [JsonProperty(PropertyName = "summary", NullValueHandling = NullValueHandling.Ignore)]
        public Summary Summary { get; set; }
    }

    /// <summary>
    /// /api/content/v2/badges/{id}.
    /// </summary>
    public class BadgeDetails
    {
        [JsonProperty(PropertyName = "domoAppId", NullValueHandling = NullValueHandling.Ignore)]
        public string MelletraAppId { get; set; }
    }

    /// <summary>
    /// /api/content/v2/badges?ids=….
    /// </summary>
    public class Badge
    {
        [JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore)]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "subscriptions", NullValueHandling = NullValueHandling.Ignore)]
        public List<PublicationGroupSubscription> Subscriptions { get; set; }
    }
}
