/*
 * Produces the Pages and Cards sheet by joining the cached page list with a cached map from page
 * id to the cards on that page. Pages are walked in list order, and each page found in the map
 * writes its cards through WriteCards. A page missing from the map writes nothing but still
 * advances progress. After the loop, cards under key -1 are written with placeholder page text.
 * Cancellation returns before the next page and skips both those cards and EndAddData.
 */
using SylaTra.Utilities;
using SellaLor.Model.Resource;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace SylaTra.Domain.Exporters
{
    public sealed class PageCardDetailsExporter : BaseExporter
    {
        public PageCardDetailsExporter(DataExporter exporter, string instance, MelletraDataCache cache, CancellationTokenSource token)
            : base(exporter, instance, cache, token)
        {
            this.SheetName = "Pages and Cards";
            this.Header = new List<string>(9);
            this.Header.Add("Page Id");
            this.Header.Add("Page Title");
            this.Header.Add("Card Id");
            this.Header.Add("Card Title");
            this.Header.Add("Card Type");
            this.Header.Add("Owner User Id");
            this.Header.Add("Owner Name");
            this.Header.Add("Last Modified Date/Time");
            this.Header.Add("Locked");
            this.ProgressBarMessage = string.Format("Getting Pages and Cards from '{0}'...", instance);
        }

        public override async Task FetchData()
        {
            var pages = await this.Cache.GetPages();
            Dictionary<long, List<CardSummary>> cardsOnPage = await this.Cache.GetCardsOnPage();
            // The maximum counts pages only; the no-page cards written after the loop take no
            // progress step.
            this.Exporter.UpdateProgressBarMax(pages.Count);
            this.BeginAddData();
            foreach (PageSummary page in pages)
            {
                if (this.CancellationTokenSource.IsCancellationRequested)
                {
                    return;
                }

                this.Exporter.IncrementProgressBar();
                // A page id that is not a key in the map writes no rows for that page.
                if (cardsOnPage.TryGetValue(page.PageId, out List<CardSummary> cards))
                {
                    // WriteCards takes the page id as text, so the same column can also hold "[NO
                    // PAGE]".
                    this.WriteCards(cards, page.PageId.ToString(), page.PageTitle);
                }
            }

            // Key -1 holds the cards that are on no page.
            if (cardsOnPage.TryGetValue(-1, out List<CardSummary> orphanedCards))
            {
                // Runs once, after all pages, so these cards always come last in the sheet.
                this.WriteCards(orphanedCards, "[NO PAGE]", "There is no page associated with this card");
            }

            this.EndAddData();
        }

        /// <summary>
        /// Writes nine cells per card in header order; pageId and pageTitle are repeated on every
        /// row of the list.
        /// </summary>
        private void WriteCards(List<CardSummary> cards, string pageId, string pageTitle)
        {
            foreach (var card in cards)
            {
                this.AddField(pageId);
                this.AddField(pageTitle, true);
                this.AddField(card.CardId);
                this.AddField(card.CardTitle, true);
                this.AddField(card.Type, true);
                this.AddField(card.OwnerId);
                this.AddField(card.OwnerName, true);
                this.AddField(card.LastUpdatedDateTimeLocal);
                this.AddField(card.Locked);
                this.WriteRow();
            }
        }
    }
}
