/*
 * Produces the Groups and Users sheet by pairing each cached group with its member ids. It looks
 * those ids up in the cached user dictionary. Both caches are awaited before the loop starts.
 * Progress counts groups, so a group with many members still takes one step. An id that is missing
 * from the dictionary still gets a row with the id; its email is null and its name comes from
 * GetUserName.
 */
using SylaTra.Utilities;
using SellaLor.Model.Group;
using SellaLor.Model.User;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace SylaTra.Domain.Exporters
{
    /// <summary>
    /// Writes one row per member of each group. Groups without members add no rows.
    /// </summary>
    public sealed class GroupDetailsExporter : BaseExporter
    {
        public GroupDetailsExporter(DataExporter exporter, string instance, MelletraDataCache cache, CancellationTokenSource token)
            : base(exporter, instance, cache, token)
        {
            this.SheetName = "Groups and Users";
            this.Header = new List<string>(5);
            this.Header.Add("Group Id");
            this.Header.Add("Group Name");
            this.Header.Add("User Id");
            this.Header.Add("User Name");
            this.Header.Add("User Email");
            this.ProgressBarMessage = string.Format("Getting Groups and Users from '{0}'...", instance);
        }

        public override async Task FetchData()
        {
            List<Group> groups = await this.Cache.GetGroups();
            Dictionary<long, User> users = await this.Cache.GetUserCache();
            // The maximum is the group count, not the number of rows written.
            this.Exporter.UpdateProgressBarMax(groups.Count);
            this.BeginAddData();
            foreach (Group group in groups)
            {
                if (this.CancellationTokenSource.IsCancellationRequested)
                {
                    return;
                }

                this.Exporter.IncrementProgressBar();
                // A null UserIds list is treated as empty, so that group writes no rows instead of
                // throwing.
                foreach (long userId in group.UserIds ?? new List<long>(0))
                {
                    this.AddField(group.Id);
                    this.AddField(group.Name, true);
                    this.AddField(userId);
                    this.AddField(this.GetUserName(users, userId), true);
                    // TryGetValue avoids an exception for ids not in the user cache; such rows get
                    // a null email.
                    this.AddField(users.TryGetValue(userId, out User user) ? user.EmailAddress : null, true);
                    this.WriteRow();
                }
            }

            this.EndAddData();
        }
    }
}
