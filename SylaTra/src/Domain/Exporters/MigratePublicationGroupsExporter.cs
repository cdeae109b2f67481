/*
 * Produces two command sheets from cached publication groups. The first writes one inactive
 * "deletepublicationgroup" row per group, with the group's spec and data sources packed into a
 * single JSON cell. The second writes inactive "updatepolicy" rows, one for each pairing of an
 * explicit filter with a recipient email or group id, and takes the filter's values from the
 * recipient's matching variables. Both fetch the summary list, then each full publication group in
 * turn, and build rows cell by cell between BeginAddData and EndAddData, checking cancellation
 * before each group.
 */
using SellaLor.Model.PublicationGroups;
using Newtonsoft.Json;
using System;
using SylaTra.Utilities;
using SellaLor.Model.User;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using SylaTra.Domain.Exporters.Model;

namespace SylaTra.Domain.Exporters
{
    public sealed class MigratePublicationGroupsExporter : BaseExporter
    {
        public MigratePublicationGroupsExporter(DataExporter exporter,
                                               string instance,
                                               MelletraDataCache cache,
                                               CancellationTokenSource token) : base(exporter, instance, cache, token)
        {
            SheetName = "PG Migration";
            // Ten columns: WriteStateAndCommand supplies seven cells, WriteIdAndTitle two, and the
            // JSON contents cell the tenth.
            Header = new List<string>(10);

            Header.Add("Active");
            Header.Add("Command");
            Header.Add("Source Domain");
            Header.Add("[Source Info]");
            Header.Add("[Destination Domain]");
            Header.Add("[Destination Info]");
            Header.Add("[Options]");

            Header.Add("Publication Group Id");
            Header.Add("Publication Group Title");
            Header.Add("Publication Group Contents");


            ProgressBarMessage = string.Format("Getting Publication Groups from '{0}'...", instance);
        }

        public async override Task FetchData()
        {
            // Get our data from their cache
            List<PubGroup> groups = await Cache.GetPubGroups();
            
            // Set the maximum
            Exporter.UpdateProgressBarMax(groups.Count);

            // Let's start with the meat ... write out the file
            BeginAddData();
            foreach (PubGroup group in groups)
            {
                if (CancellationTokenSource.IsCancellationRequested)
                    return;

                Exporter.IncrementProgressBar();
                Exporter.UpdateProgressBar(
                    string.Format("Getting Publication Group '{0}' from '{1}'...",
                                   group.Title, Instance));


                // Get the pub group
                PublicationGroup publicationGroup = await Cache.GetPublicationGroup(group.Id);

                // Cells follow header order: the command block, then id and title, then the
                // contents.
                WriteStateAndCommand();
                WriteIdAndTitle(group.Id, group.Title);

                string specDetailsJson = JsonConvert.SerializeObject(publicationGroup.SpecDetails);
                // The serialized spec is cut after its first comma and reopened with a brace,
                // which drops its leading property when that property's value holds no comma. For
                // example {"id":7,"name":"x"} becomes {"name":"x"}.
                int index = specDetailsJson.IndexOf(',');
                specDetailsJson = "{" + specDetailsJson.Substring(index + 1);

                // One "sources" entry per data source, each with empty "fields" and "_hover":false.
                string dataSourceJson = string.Join(",", (publicationGroup.DataSourceInfo ?? new List<DataSourceInfo>()).ConvertAll(ds => "{\"all\":true,\"ds\":" + JsonConvert.SerializeObject(ds) + ",\"fields\":[],\"_hover\":false}"));

                // Drops the spec's closing brace, appends the "sources" array and closes the object.
                specDetailsJson = specDetailsJson.Substring(0, specDetailsJson.Length - 1) + ",\"sources\":[" + dataSourceJson + "]}";

                AddField(specDetailsJson, false);

                WriteRow();
            }
            EndAddData();
        }
        
        private void WriteStateAndCommand()
        {
            // Active is always written as FALSE and Source Domain is this exporter's instance; the
            // four bracketed columns are left blank.
            AddField("FALSE", false);
            AddField("deletepublicationgroup", false);
            AddField(Instance, false);
            EmptyFields(4);
        }

        private void WriteIdAndTitle(int groupId, string title)
        {
            AddField(groupId, false);
            AddField(title);
        }
    }


    /// <summary>
    /// Writes one policy row per explicit filter and recipient. A group with no data sources or no
    /// filters writes nothing.
    /// </summary>
    public sealed class MigratePublicationGroupsFilterExporter : BaseExporter
    {
        public MigratePublicationGroupsFilterExporter(DataExporter exporter,
                                               string instance,
                                               MelletraDataCache cache,
                                               CancellationTokenSource token) : base(exporter, instance, cache, token)
        {
            SheetName = "PG Migration - Filters";
            // The header comes from ContentCommand rather than being built here, so the cell order
            // in the WritePublicationGroup overloads has to follow it.
            Header = ContentCommand.UpdatePDPPolicyCommandHeader;

            ProgressBarMessage = string.Format("Getting Publication Groups from '{0}'...", instance);
        }

        public async override Task FetchData()
        {
            // Get our data from their cache
            List<PubGroup> groups = await Cache.GetPubGroups();

            // Set the maximum
            Exporter.UpdateProgressBarMax(groups.Count);

            // Let's start with the meat ... write out the file
            BeginAddData();
            foreach (PubGroup group in groups)
            {
                if (CancellationTokenSource.IsCancellationRequested)
                    return;

                Exporter.IncrementProgressBar();
                Exporter.UpdateProgressBar(
                    string.Format("Getting Publication Group '{0}' from '{1}'...",
                                   group.Title, Instance));

                // Get the pub group
                PublicationGroup publicationGroup = await Cache.GetPublicationGroup(group.Id);

                if(publicationGroup.DataSourceInfo != null && publicationGroup.DataSourceInfo.Count > 0 &&
                    publicationGroup.SpecDetails != null && publicationGroup.SpecDetails.Filters != null &&
                    publicationGroup.SpecDetails.Filters.Count > 0)
                {
                    foreach(Filter filter in publicationGroup.SpecDetails.Filters)
                    {
                        // Filters with a non-empty Implicit value never produce rows, and neither
                        // do specs without recipient groups.
                        if(publicationGroup.SpecDetails.Groups != null && publicationGroup.SpecDetails.Groups.Count > 0
                            && string.IsNullOrEmpty(filter.Implicit))
                        {
                            // One Group entry can yield rows for both its emails and its group
                            // ids. Each recipient is paired with the current filter, so a filter
                            // with three emails and one group id across its entries gives up to
                            // four rows.
                            foreach(Group userGroup in publicationGroup.SpecDetails.Groups)
                            {
                                if(null != userGroup)
                                {
                                    // User - check email
                                    if (userGroup.Emails != null && userGroup.Emails.Count > 0)
                                    {
                                        foreach (string emailAddress in userGroup.Emails)
                                        {
                                            // The data source is looked up per recipient from the
                                            // filter's DataSourceId. A filter whose data source is
                                            // not listed gets null, and the overload then writes
                                            // nothing.
                                            await WritePublicationGroup(group, filter, GetDatasourceInfo(publicationGroup, filter.DataSourceId), emailAddress, userGroup);
                                        }
                                    }

                                    // User groups - use group ids
                                    if (userGroup.GroupIds != null && userGroup.GroupIds.Count > 0)
                                    {
                                        foreach (long userGroupId in userGroup.GroupIds)
                                        {
                                            await WritePublicationGroup(group, filter, GetDatasourceInfo(publicationGroup, filter.DataSourceId), userGroupId, userGroup);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            EndAddData();
        }

        /// <summary>
        /// Writes the command block, the data source id and name, a blank, then the title: eleven
        /// cells shared by user rows and group rows. Nothing is written when dataSourceInfo is
        /// null.
        /// </summary>
        private void WritePublicationGroup(PubGroup group, string title, DataSourceInfo dataSourceInfo)
        {
            if(dataSourceInfo != null)
            {
                WriteStateAndCommand(group);
                AddField(dataSourceInfo.DataSourceId, false);
                AddField(dataSourceInfo.DataSourceName);
                WriteIdAndTitle(title);
            }
        }

        private async Task WritePublicationGroup(PubGroup group, Filter filter, DataSourceInfo dataSourceInfo, string emailAddress, Group userGroup)
        {
            // Empty emails, emails with no matching user and filters whose data source is not
            // among the group's are skipped without writing a row.
            if(!string.IsNullOrEmpty(emailAddress))
            {
                User user = await Cache.GetUserByEmail(emailAddress);
                if (null != user && dataSourceInfo != null)
                {
                    string title = user.DisplayName;
                    // Filter names of zero or one character are not appended. A recipient named
                    // Sales Team with a filter named Region gives the title Sales Team-Region.
                    if (filter.Name != null && filter.Name.Length > 1)
                    {
                        title = title + "-" + filter.Name;
                    }

                    WritePublicationGroup(group, title, dataSourceInfo);
                    // When the filter cells are not written, ClearRow is called on the cells added
                    // so far instead of WriteRow, so this recipient gets no row.
                    if (WriteFilterAndVars(filter, userGroup))
                    {
                        // User rows fill the first id and name pair and leave the next two cells
                        // blank; group rows do the reverse.
                        AddField(user.Id, false);
                        AddField(user.DisplayName);
                        EmptyFields(2);
                        WriteRow();
                    }
                    else
                    {
                        ClearRow();
                    }
                }
            }
        }

        private async Task WritePublicationGroup(PubGroup pubgroup, Filter filter, DataSourceInfo dataSourceInfo, long userGroupId, Group userGroup)
        {
            // Ids of zero or below, ids with no cached group and filters with an unknown data
            // source are skipped.
            if(userGroupId > 0)
            {
                // Fully qualified to tell it apart from the Group type of the userGroup parameter.
                SellaLor.Model.Group.Group group = await Cache.GetGroup(userGroupId);
                if(group != null && dataSourceInfo != null)
                {
                    string title = group.Name;
                    if (filter.Name != null && filter.Name.Length > 1)
                    {
                        title = title + "-" + filter.Name;
                    }

                    WritePublicationGroup(pubgroup, title, dataSourceInfo);
                    if (WriteFilterAndVars(filter, userGroup))
                    {
                        // Two blanks come before the group's id and name, mirroring the user row's
                        // layout.
                        EmptyFields(2);
                        AddField(userGroupId, false);
                        AddField(group.Name);
                        WriteRow();
                    }
                    else
                    {
                        ClearRow();
                    }
                }
            }
        }

        /// <summary>
        /// Adds the two filter cells and reports whether it added anything. A filter with no column
        /// covers all rows whatever the variables are. Otherwise only recipient variables named
        /// like the filter supply values, and with no such variable nothing is added and false is
        /// returned.
        /// </summary>
        private bool WriteFilterAndVars(Filter filter, Group userGroup)
        {
            bool write = false;

            // In the following implementation, we write out both the column and if there is a wildcard
            // providing back-compat for older converters
            if (String.IsNullOrEmpty(filter.Column))
            {
                AddField("All Rows", false);
                EmptyFields(1);
                write = true;
            }
            else if(userGroup.Vars != null && userGroup.Vars.Variables.Count > 0)
            {
                foreach(Variable var in userGroup.Vars.Variables)
                {
                    // Only variables whose name equals the filter name supply values for this
                    // recipient; a filter with no name matches none.
                    if(string.Equals(filter.Name, var.Name))
                    {
                        // A wildcard variable is written the same way as a filter with no column.
                        if(var.Wildcard == true)
                        {
                            AddField("All Rows", false);
                            EmptyFields(1);
                            write = true;
                        }
                        else
                        {
                            // Values are joined with a bar. East and West give East|West|, which
                            // loses its trailing bar and is written as 'East|West' in single
                            // quotes. A single value A gives 'A', and no values gives ''.
                            string column = "";
                            foreach(string field in var.Values)
                            {
                                column = column + field + "|";
                            }
                            if(column.Length > 1)
                            {
                                column = column.Substring(0, column.Length - 1);
                            }

                            AddField(filter.Column, false);
                            AddField("'"+column+"'", false);

                            write = true;
                        }
                    }
                }
            }
            return write;
        }

        private void WriteStateAndCommand(PubGroup group)
        {
            AddField("FALSE", false);
            AddField("updatepolicy", false);
            AddField(Instance, false);
            EmptyFields(4);
        }

        private void WriteIdAndTitle(string title)
        {
            // The blank comes before the title, so the title lands in the second cell of the id
            // and title pair.
            EmptyFields(1);
            AddField(title);
        }

        private DataSourceInfo GetDatasourceInfo(PublicationGroup publicationGroup, string ds)
        {
            // A linear search by DataSourceId that returns the first match, or null when none
            // matches; callers treat null as "write nothing".
            foreach(DataSourceInfo dataSourceInfo in publicationGroup.DataSourceInfo)
            {
                if (dataSourceInfo.DataSourceId.Equals(ds))
                    return dataSourceInfo;
            }

            return null;
        }
    }
}
