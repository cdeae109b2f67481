/*
 * Produces the Pages sheet from the cached page list. It writes one nine-column row per page, in
 * list order, with one progress step each. The Page Id cell comes from GetPageId rather than the
 * PageId property. The parent columns are written straight from the page, whatever they hold for a
 * page without a parent.
 */
using SylaTra.Utilities;
using SellaLor.Model.Resource;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace SylaTra.Domain.Exporters
{
    /// <summary>
    /// Writes one row per page, with its parent page when it has one.
    /// </summary>
    public sealed class PageExporter : BaseExporter
    {
        public PageExporter(DataExporter exporter, string instance, MelletraDataCache cache, CancellationTokenSource token)
            : base(exporter, instance, cache, token)
        {
            this.SheetName = "Pages";
            // The capacity equals the nine headers, and the AddField order in FetchData follows
            // them.
            this.Header = new List<string>(9);
            this.Header.Add("Page Id");
            this.Header.Add("Page Title");
            this.Header.Add("Parent Page Id");
            this.Header.Add("Parent Page Title");
            this.Header.Add("Owner Id");
            this.Header.Add("Owner Name");
            this.Header.Add("Locked");
            this.Header.Add("Card Count");
            this.Header.Add("Last Modified Date/Time");
            this.ProgressBarMessage = string.Format("Getting Pages from '{0}'...", instance);
        }

        public override async Task FetchData()
        {
            List<PageSummary> pages = await this.Cache.GetPages();
            this.Exporter.UpdateProgressBarMax(pages.Count);
            this.BeginAddData();
            foreach (PageSummary page in pages)
            {
                // Checked before each page; when cancelled, the method returns and EndAddData is
                // skipped.
                if (this.CancellationTokenSource.IsCancellationRequested)
                {
                    return;
                }

                this.Exporter.IncrementProgressBar();
                // This cell goes through GetPageId, while PageCardDetailsExporter writes
                // page.PageId directly.
                this.AddField(this.GetPageId(page));
                this.AddField(page.PageTitle, true);
                this.AddField(page.ParentPageId);
                this.AddField(page.ParentPageTitle, true);
                this.AddField(page.OwnerId);
                this.AddField(page.OwnerName, true);
                this.AddField(page.Locked);
                this.AddField(page.CardCount);
                this.AddField(page.LastUpdatedDateTimeLocal);
                this.WriteRow();
            }

            // Reached only when the whole page list was written.
            this.EndAddData();
        }
    }
}
