using SellaLor.Model.PublicationGroups;
using SylaTra.Utilities;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace SylaTra.Domain.Exporters
{
    /// <summary>
    /// Emits one "sharepage" row per page and recipient of each publication group. A recipient is
    /// an email resolved to a user or a group id resolved to a group; unresolved ones are skipped.
    /// Every row is written inactive ("FALSE") so nothing runs until a user switches it on.
    /// </summary>
    public sealed class MigratePublicationGroupsPageExporter : BaseExporter
    {
        public MigratePublicationGroupsPageExporter(DataExporter exporter, string instance, MelletraDataCache cache, CancellationTokenSource token)
            : base(exporter, instance, cache, token)
        {
            this.SheetName = "PG Migration - Pages";
            // EXECUTE finds these rows by this header, so the fields below follow its order.
            this.Header = ContentCommand.SharePageCommandHeader;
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
                PublicationGroup publicationGroup = await this.Cache.GetPublicationGroup(group.Id);
                if (publicationGroup == null || publicationGroup.PageInfo == null || publicationGroup.SpecDetails == null || publicationGroup.SpecDetails.Groups == null)
                {
                    continue;
                }

                foreach (PageInfo page in publicationGroup.PageInfo)
                {
                    foreach (Group recipient in publicationGroup.SpecDetails.Groups)
                    {
                        if (recipient == null)
                        {
                            continue;
                        }

                        foreach (string emailAddress in recipient.Emails ?? new List<string>(0))
                        {
                            var user = await this.Cache.GetUserByEmail(emailAddress);
                            if (user != null)
                            {
                                this.WriteStateAndPage(group, page);
                                this.AddField(user.Id);
                                this.AddField(user.DisplayName);
                                this.EmptyFields(2);
                                this.WriteRow();
                            }
                        }

                        foreach (long groupId in recipient.GroupIds ?? new List<long>(0))
                        {
                            var userGroup = await this.Cache.GetGroup(groupId);
                            if (userGroup != null)
                            {
                                this.WriteStateAndPage(group, page);
                                this.EmptyFields(2);
                                this.AddField(groupId);
                                this.AddField(userGroup.Name);
                                this.WriteRow();
                            }
                        }
                    }
                }
            }

            this.EndAddData();
        }

        /// <summary>
        /// Command columns (inactive flag, command, source domain, four blanks), then the
        /// publication group and page.
        /// </summary>
        private void WriteStateAndPage(PubGroup group, PageInfo page)
        {
            this.AddField("FALSE");
            this.AddField("sharepage");
            this.AddField(this.Instance);
            this.EmptyFields(4);
            this.AddField(group.Id);
            this.AddField(group.Title);
            this.AddField(page.PageInfoId);
            this.AddField(page.Title);
        }
    }
}
