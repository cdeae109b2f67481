/*
 * Builds a sheet of who can reach each page. Every cached page's access record is fetched and
 * turned into rows: users first, then groups, each row starting with the page id and title.
 * FetchData runs after the constructor has set the sheet name and the seven-column header. It
 * places all rows between BeginAddData and EndAddData. The progress bar maximum is the page count,
 * and the bar advances once per page, before that page's access is read.
 */
using SylaTra.Utilities;
using SellaLor.Model.Resource;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace SylaTra.Domain.Exporters
{
    /// <summary>
    /// Writes one row per user and one per group with access to each page. A user row leaves the
    /// group columns blank and a group row the user columns.
    /// </summary>
    public sealed class PageUserDetailsExporter : BaseExporter
    {
        public PageUserDetailsExporter(DataExporter exporter, string instance, MelletraDataCache cache, CancellationTokenSource token)
            : base(exporter, instance, cache, token)
        {
            this.SheetName = "Pages and Users";
            // Seven columns: two for the page, three for a user and two for a group. Every row
            // written below adds exactly seven fields so the cells stay under the right headings.
            this.Header = new List<string>(7);
            this.Header.Add("Page Id");
            this.Header.Add("Page Title");
            this.Header.Add("User Id");
            this.Header.Add("User Name");
            this.Header.Add("User Email");
            this.Header.Add("Group Id");
            this.Header.Add("Group Name");
            this.ProgressBarMessage = string.Format("Getting Pages and Users from '{0}'...", instance);
        }

        public override async Task FetchData()
        {
            List<PageSummary> pages = await this.Cache.GetPages();
            this.Exporter.UpdateProgressBarMax(pages.Count);
            this.BeginAddData();
            // Pages are handled one at a time in cache order. The cancel check comes before any
            // work on a page, so a cancel leaves the rows of earlier pages in place.
            foreach (PageSummary page in pages)
            {
                if (this.CancellationTokenSource.IsCancellationRequested)
                {
                    return;
                }

                this.Exporter.IncrementProgressBar();
                this.Exporter.UpdateProgressBar(string.Format("Getting Users for '{0}' from '{1}'...", page.PageTitle, this.Instance));
                ResourceAccess access = await this.Cache.GetPageAccess(page.PageId);
                // A page whose access record comes back null writes no row at all, not even its id
                // and title, so it is absent from the sheet.
                if (access == null)
                {
                    continue;
                }

                if (access.Users != null)
                {
                    foreach (var user in access.Users)
                    {
                        this.AddField(page.PageId);
                        this.AddField(page.PageTitle, true);
                        this.AddField(user.Id);
                        this.AddField(user.DisplayName, true);
                        this.AddField(user.EmailAddress, true);
                        // The two group cells are written blank so a user row still fills all
                        // seven columns: 2 page + 3 user + 2 blank = 7.
                        this.EmptyFields(2);
                        this.WriteRow();
                    }
                }

                if (access.Groups != null)
                {
                    foreach (var group in access.Groups)
                    {
                        this.AddField(page.PageId);
                        this.AddField(page.PageTitle, true);
                        // The three blanks stand in for User Id, User Name and User Email, which
                        // puts the group's id and name in the last two columns.
                        this.EmptyFields(3);
                        this.AddField(group.Id);
                        this.AddField(group.Name, true);
                        this.WriteRow();
                    }
                }
            }

            this.EndAddData();
        }
    }
}
