using SellaLor.Model.Resource;

namespace Melletra.DotNetCore.Rendering.Utility.Domain
{
    /// <summary>
    /// A card together with its owner's display name and the place it was fetched from (domain,
    /// page, and whether the page filters apply to it).
    /// </summary>
    public class CardWithOwner : Card
    {
        private string _ownerName;

        public CardWithOwner()
        {
        }

        /// <summary>
        /// Copies every public read/write property of the card.
        /// </summary>
        public CardWithOwner(Card card)
        {
            foreach (var property in typeof(Card).GetProperties())
            {
                if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0)
                {
                    property.SetValue(this, property.GetValue(card));
                }
            }
        }

        /// <summary>
        /// Setting the name marks the owner as fetched, so it is looked up only once.
        /// </summary>
        public string OwnerName
        {
            get { return _ownerName; }
            set
            {
                _ownerName = value;
                OwnerFetched = true;
            }
        }

        public bool OwnerFetched { get; set; }

        public string Domain { get; set; }

        public string PageId { get; set; }

        public bool ApplyFilters { get; set; }

        /// <summary>
        /// The numeric id when there is one, otherwise the URN (publication-group cards have no id).
        /// </summary>
        public string GuarenteedCardId
        {
            get { return CardId > 0 ? CardId.ToString() : Urn; }
        }
    }
}
