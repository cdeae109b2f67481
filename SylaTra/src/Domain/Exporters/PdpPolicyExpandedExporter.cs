using SylaTra.Utilities;
using SellaLor.Model.Data;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace SylaTra.Domain.Exporters
{
    /// <summary>
    /// Emits one "updatepolicy" row per PDP policy, filter and user or group, laid out like the
    /// PDP command header so the sheet can be edited and EXECUTEd. A policy without filters is
    /// written as "All Rows" with a blank value, and one without users or groups gets a single row
    /// with those columns blank. Every row is written inactive ("FALSE").
    /// </summary>
    public sealed class PdpPolicyExpandedExporter : BaseExporter
    {
        public PdpPolicyExpandedExporter(DataExporter exporter, string instance, MelletraDataCache cache, CancellationTokenSource token)
            : base(exporter, instance, cache, token)
        {
            this.SheetName = "PDP Policies-Expanded";
            this.Header = ContentCommand.UpdatePDPPolicyCommandHeader;
            this.ProgressBarMessage = string.Format("Getting PDP Policies from '{0}'...", instance);
        }

        public override async Task FetchData()
        {
            List<Datasource> dataSets = await this.Cache.GetDataSets();
            var users = await this.Cache.GetUserCache();
            var groups = await this.Cache.GetGroupCache();
            this.Exporter.UpdateProgressBarMax(dataSets.Count);
            this.BeginAddData();
            foreach (Datasource dataSet in dataSets)
            {
                if (this.CancellationTokenSource.IsCancellationRequested)
                {
                    return;
                }

                this.Exporter.IncrementProgressBar();
                this.Exporter.UpdateProgressBar(string.Format("Getting PDP Policies for '{0}' from '{1}'...", dataSet.Name, this.Instance));
                // Policies that may not be read (null) give no command rows.
                List<PdpPolicy> policies = await this.Cache.GetPdpEnabled(dataSet.Id) ? await this.Cache.GetPdpPolicy(dataSet.Id, true) : null;
                if (policies == null)
                {
                    continue;
                }

                foreach (PdpPolicy policy in policies)
                {
                    var parameters = policy.Parameters != null && policy.Parameters.Count > 0 ? policy.Parameters : new List<Parameter> { new Parameter { Name = "All Rows" } };
                    foreach (Parameter parameter in parameters)
                    {
                        int written = 0;
                        foreach (int userId in policy.UserIds ?? new List<int>(0))
                        {
                            this.WritePolicy(dataSet, policy, parameter);
                            this.AddField(userId);
                            this.AddField(this.GetUserName(users, userId));
                            this.EmptyFields(2);
                            this.WriteRow();
                            written++;
                        }

                        foreach (int groupId in policy.GroupIds ?? new List<int>(0))
                        {
                            this.WritePolicy(dataSet, policy, parameter);
                            this.EmptyFields(2);
                            this.AddField(groupId);
                            this.AddField(this.GetGroupName(groups, groupId));
                            this.WriteRow();
                            written++;
                        }

                        if (written == 0)
                        {
                            this.WritePolicy(dataSet, policy, parameter);
                            this.EmptyFields(4);
                            this.WriteRow();
                        }
                    }
                }
            }

            this.EndAddData();
        }

        /// <summary>
        /// Command columns, then the data set, the policy and the filter. Filter values are joined
        /// with "|" and quoted, e.g. 'East|West', as the migration filter rows are.
        /// </summary>
        private void WritePolicy(Datasource dataSet, PdpPolicy policy, Parameter parameter)
        {
            this.AddField("FALSE");
            this.AddField("updatepolicy");
            this.AddField(this.Instance);
            this.EmptyFields(4);
            this.AddField(dataSet.Id);
            this.AddField(dataSet.Name);
            this.AddField(policy.PdpPolicyId);
            this.AddField(policy.Name);
            this.AddField(parameter.Name);
            string values = parameter.Values != null ? string.Join("|", parameter.Values) : parameter.Value;
            this.AddField(string.IsNullOrEmpty(values) ? "" : "'" + values + "'");
        }
    }
}
