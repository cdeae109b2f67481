/*
 * Produces the Cards sheet. The constructor fixes the sheet name, a ten-column header and the
 * progress message. FetchData reads the cached card list, sets the progress maximum to the card
 * count, and writes each card's fields in header order between BeginAddData and EndAddData. Each
 * card takes one progress step. Cancellation is checked before each card; when it is set, the
 * method returns without calling EndAddData.
 */
using SylaTra.Utilities;
using SellaLor.Model.Resource;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace SylaTra.Domain.Exporters
{
    /// <summary>
    /// Writes one row per card. The page columns hold the last entry of the card's page hierarchy
    /// and are blank for a card that is on no page.
    /// </summary>
    public sealed class CardExporter : BaseExporter
    {
        public CardExporter(DataExporter exporter, string instance, MelletraDataCache cache, CancellationTokenSource token)
            : base(exporter, instance, cache, token)
        {
            this.SheetName = "Cards";
            // The capacity matches the ten columns added below; the AddField calls in FetchData
            // must follow this same order.
            this.Header = new List<string>(10);
            this.Header.Add("Card Id");
            this.Header.Add("Title");
            this.Header.Add("Card Type");
            this.Header.Add("Owner User Id");
            this.Header.Add("Owner Name");
            this.Header.Add("Last Modified Date/Time");
            this.Header.Add("Locked");
            this.Header.Add("Problem Count");
            this.Header.Add("Page Id");
            this.Header.Add("Page Title");
            this.ProgressBarMessage = string.Format("Getting Cards from '{0}'...", instance);
        }

        public override async Task FetchData()
        {
            List<CardSummary> cards = await this.Cache.GetCards();
            this.Exporter.UpdateProgressBarMax(cards.Count);
            this.BeginAddData();
            foreach (CardSummary card in cards)
            {
                // Checked once per card, so a request takes effect before the next row, never in
                // the middle of one.
                if (this.CancellationTokenSource.IsCancellationRequested)
                {
                    return;
                }

                this.Exporter.IncrementProgressBar();
                this.AddField(card.CardId);
                this.AddField(card.CardTitle, true);
                this.AddField(card.Type, true);
                this.AddField(card.OwnerId);
                this.AddField(card.OwnerName, true);
                this.AddField(card.LastUpdatedDateTimeLocal);
                this.AddField(card.Locked);
                this.AddField(card.ProblemCount);
                // Uses the last hierarchy entry; for example, a hierarchy of three pages gives the
                // third page's id and title.
                if (card.PageHeirarchy != null && card.PageHeirarchy.Count > 0)
                {
                    PageHierarchy page = card.PageHeirarchy[card.PageHeirarchy.Count - 1];
                    this.AddField(page.PageId);
                    this.AddField(page.Title, true);
                }
                else
                {
                    // Two blanks keep the row at ten cells, so Page Id and Page Title stay under
                    // their headers.
                    this.EmptyFields(2);
                }
                this.WriteRow();
            }

            // Reached only when the loop ends without cancellation.
            this.EndAddData();
        }
    }
}
