using SellaLor.Model.Resource;

namespace Melletra.DotNetCore.Rendering.Utility.Domain
{
    /// <summary>
    /// A card and its rendered image. Table and Sumo cards give one of these per page of rows,
    /// told apart by TableOffset and TableCount.
    /// </summary>
    public class CardWithImage
    {
        public CardWithImage()
        {
        }

        public CardWithImage(CardWithOwner card, CardImage cardImage)
        {
            Card = card;
            CardImage = cardImage;
        }

        public CardWithOwner Card { get; set; }

        public CardImage CardImage { get; set; }

        /// <summary>
        /// Title, summary number and chart drawn together (non-table kpi cards only).
        /// </summary>
        public CardImage EntireCardImage { get; set; }

        public bool Error { get; set; }

        public long ImageWidth { get; set; }

        public long ImageHeight { get; set; }

        public int TableOffset { get; set; }

        public int TableCount { get; set; }
    }
}
