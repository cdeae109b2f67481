/*
 * Produces the Groups sheet from the cached group list. It writes three columns per group, takes
 * one progress step per group, and checks for cancellation before each group.
 */
using SylaTra.Utilities;
using SellaLor.Model.Group;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace SylaTra.Domain.Exporters
{
    /// <summary>
    /// Writes one row per group with the number of its members.
    /// </summary>
    public sealed class GroupsExporter : BaseExporter
    {
        public GroupsExporter(DataExporter exporter, string instance, MelletraDataCache cache, CancellationTokenSource token)
            : base(exporter, instance, cache, token)
        {
            this.SheetName = "Groups";
            this.Header = new List<string>(3);
            this.Header.Add("Group Id");
            this.Header.Add("Group Name");
            this.Header.Add("Member Count");
            this.ProgressBarMessage = string.Format("Getting Groups from '{0}'...", instance);
        }

        public override async Task FetchData()
        {
            List<Group> groups = await this.Cache.GetGroups();
            this.Exporter.UpdateProgressBarMax(groups.Count);
            this.BeginAddData();
            foreach (Group group in groups)
            {
                // A cancelled run returns here and never reaches EndAddData.
                if (this.CancellationTokenSource.IsCancellationRequested)
                {
                    return;
                }

                this.Exporter.IncrementProgressBar();
                this.AddField(group.Id);
                this.AddField(group.Name, true);
                // The member count is the size of UserIds, with null counted as 0; for example, a
                // list holding ids 5 and 9 shows 2. A duplicated id would be counted twice.
                this.AddField(group.UserIds == null ? 0 : group.UserIds.Count);
                this.WriteRow();
            }

            // Reached only when every group has been written.
            this.EndAddData();
        }
    }
}
