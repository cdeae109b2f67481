/*
 * Exports one CSV row per card on each page, pairing the card with its page, owner and data
 * source. FetchData loads the page list and a map from page id to cards, then writes each page's
 * cards in page order. Cards filed under id -1 are written last with a placeholder page. The
 * progress bar counts pages only, so those trailing cards do not advance it.
 */
using SylaTra.Utilities;
using SellaLor.Model.Resource;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace SylaTra.Domain.Exporters
{
    public sealed class CardDataSetDetailsExporter : BaseExporter
    {
        public CardDataSetDetailsExporter(DataExporter exporter, string instance, MelletraDataCache cache, CancellationTokenSource token)
            : base(exporter, instance, cache, token)
        {
            this.SheetName = "Cards and DataSets";
            // Eleven columns; WriteCards adds exactly eleven fields per card, using blanks where
            // the owner or data source is missing.
            this.Header = new List<string>(16);
            this.Header.Add("Page Id");
            this.Header.Add("Page Title");
            this.Header.Add("Card Id");
            this.Header.Add("Title");
            this.Header.Add("Card Type");
            this.Header.Add("Owner User Id");
            this.Header.Add("Owner Name");
            this.Header.Add("Last Modified Date/Time");
            this.Header.Add("Locked");
            this.Header.Add("DataSet Id");
            this.Header.Add("DataSet Name");
            this.ProgressBarMessage = string.Format("Getting Cards and DataSets from '{0}'...", instance);
        }

        public override async Task FetchData()
        {
            var pages = await this.Cache.GetPages();
            Dictionary<long, List<CardSummary>> cardsOnPage = await this.Cache.GetCardsOnPage();
            this.Exporter.UpdateProgressBarMax(pages.Count);
            this.BeginAddData();
            foreach (PageSummary page in pages)
            {
                // Checked before each page. The cards without a page are written only when the
                // loop finishes without cancellation.
                if (this.CancellationTokenSource.IsCancellationRequested)
                {
                    return;
                }

                this.Exporter.IncrementProgressBar();
                this.Exporter.UpdateProgressBar(string.Format("Getting Cards and DataSets for '{0}' from '{1}'...", page.PageTitle, this.Instance));

                // A page with no entry in the map is skipped and gets no row.
                if (cardsOnPage.TryGetValue(page.PageId, out List<CardSummary> cards))
                {
                    await this.WriteCards(cards, page.PageId.ToString(), page.PageTitle);
                }
            }

            // Cards under key -1 have no page and get "[NO PAGE]" as page id and a fixed
            // explanation as title.
            if (cardsOnPage.ContainsKey(-1) && cardsOnPage.TryGetValue(-1, out List<CardSummary> orphanedCards))
            {
                await this.WriteCards(orphanedCards, "[NO PAGE]", "There is no page associated with this card");
            }

            this.EndAddData();
        }

        private async Task WriteCards(List<CardSummary> cards, string pageId, string pageTitle)
        {
            foreach (var card in cards)
            {
                this.AddField(pageId);
                this.AddField(pageTitle, true);
                this.AddField(card.CardId);
                this.AddField(card.CardTitle, true);
                this.AddField(card.Type, true);
                // A null owner id leaves both owner columns blank, keeping the row at eleven
                // fields.
                if (card.OwnerId != null)
                {
                    this.AddField(card.OwnerId.Value);
                    this.AddField(card.OwnerName, true);
                }
                else
                {
                    this.EmptyField();
                    this.EmptyField();
                }
                this.AddField(card.LastUpdatedDateTimeLocal);
                this.AddField(card.Locked);

                CardDataSource dataSource = await this.Cache.GetCardDataSource(card);
                // Without a data source, both data set columns are blank.
                if (dataSource != null)
                {
                    this.AddField(dataSource.Id);
                    this.AddField(dataSource.Name);
                }
                else
                {
                    this.EmptyField();
                    this.EmptyField();
                }
                this.WriteRow();
            }
        }
    }
}
