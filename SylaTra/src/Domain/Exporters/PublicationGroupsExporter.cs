/*
 * Writes one row per publication group summary from the cache. It fetches each group's full record
 * and turns every list on it into a cell joined with "|". Recipient emails and group ids are
 * looked up through the cache and replaced by display names, falling back to the raw email or id.
 * A group can therefore cost one lookup per recipient entry. Rows go between BeginAddData and
 * EndAddData, the progress bar counts groups, and a cancel stops before the next group.
 */
using SellaLor.Model.PublicationGroups;
using SylaTra.Utilities;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SylaTra.Domain.Exporters
{
    /// <summary>
    /// Writes one row per publication group for reading: its pages, data sets, filters and
    /// recipients, each list joined with "|" in one cell. The sheet is not read back.
    /// </summary>
    public sealed class PublicationGroupsExporter : BaseExporter
    {
        public PublicationGroupsExporter(DataExporter exporter, string instance, MelletraDataCache cache, CancellationTokenSource token)
            : base(exporter, instance, cache, token)
        {
            this.SheetName = "Publication Groups";
            // Nine columns: id, title, page ids, page titles, data set ids, data set names,
            // filters, users and user groups. Each row below adds exactly nine fields in this
            // order.
            this.Header = new List<string>(9);
            this.Header.Add("Publication Group Id");
            this.Header.Add("Publication Group Title");
            this.Header.Add("Page Ids");
            this.Header.Add("Page Titles");
            this.Header.Add("DataSet Ids");
            this.Header.Add("DataSet Names");
            this.Header.Add("Filters");
            this.Header.Add("Users");
            this.Header.Add("User Groups");
            this.ProgressBarMessage = string.Format("Getting Publication Groups from '{0}'...", instance);
        }

        public override async Task FetchData()
        {
            List<PubGroup> groups = await this.Cache.GetPubGroups();
            this.Exporter.UpdateProgressBarMax(groups.Count);
            this.BeginAddData();
            foreach (PubGroup group in groups)
            {
                if (this.CancellationTokenSource.IsCancellationRequested)
                {
                    return;
                }

                this.Exporter.IncrementProgressBar();
                this.Exporter.UpdateProgressBar(string.Format("Getting Publication Group '{0}' from '{1}'...", group.Title, this.Instance));
                // A null record still gives a row. Every list below falls back to empty, and
                // joining an empty list yields "", so only the id and title cells are filled.
                PublicationGroup publicationGroup = await this.Cache.GetPublicationGroup(group.Id);
                var pages = publicationGroup?.PageInfo ?? new List<PageInfo>(0);
                var dataSources = publicationGroup?.DataSourceInfo ?? new List<DataSourceInfo>(0);
                var filters = publicationGroup?.SpecDetails?.Filters ?? new List<Filter>(0);
                // Null recipient entries are dropped here so the r.Emails and r.GroupIds reads
                // below cannot throw on them.
                var recipients = (publicationGroup?.SpecDetails?.Groups ?? new List<Group>(0)).Where(r => r != null).ToList();

                // Recipient emails are shown as the user's name where a user has that email, and
                // group ids as the group's name where the group exists.
                var users = new List<string>();
                // Emails from all recipient entries are flattened in order. Duplicates are kept,
                // so an email listed in two entries shows twice in the Users cell.
                foreach (string email in recipients.Where(r => r.Emails != null).SelectMany(r => r.Emails))
                {
                    var user = await this.Cache.GetUserByEmail(email);
                    users.Add(user == null ? email : user.DisplayName);
                }

                var userGroups = new List<string>();
                // Group ids are long. A group the cache cannot find is written as its number in
                // text, e.g. 42 becomes "42".
                foreach (long groupId in recipients.Where(r => r.GroupIds != null).SelectMany(r => r.GroupIds))
                {
                    var userGroup = await this.Cache.GetGroup(groupId);
                    userGroups.Add(userGroup == null ? groupId.ToString() : userGroup.Name);
                }

                this.AddField(group.Id);
                this.AddField(group.Title, true);
                // Ids and titles go into separate cells built from the same list in the same
                // order, so the nth page id matches the nth page title. The data set columns work
                // the same way.
                this.AddField(string.Join("|", pages.Select(p => p.PageInfoId)));
                this.AddField(string.Join("|", pages.Select(p => p.Title)), true);
                this.AddField(string.Join("|", dataSources.Select(d => d.DataSourceId)));
                this.AddField(string.Join("|", dataSources.Select(d => d.DataSourceName)), true);
                // A filter reads "name: column", e.g. "Region: REGION_NAME".
                this.AddField(string.Join("|", filters.Select(f => string.Format("{0}: {1}", f.Name, f.Column))), true);
                // Users and groups were resolved above so that this row can be written in one pass
                // with no awaits between its fields.
                this.AddField(string.Join("|", users), true);
                this.AddField(string.Join("|", userGroups), true);
                this.WriteRow();
            }

            this.EndAddData();
        }
    }
}
