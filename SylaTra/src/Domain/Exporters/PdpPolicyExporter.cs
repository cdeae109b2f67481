using SylaTra.Utilities;
using SellaLor.Model.Data;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SylaTra.Domain.Exporters
{
    /// <summary>
    /// Writes one row per PDP policy of each data set that has PDP enabled, with its filters, users
    /// and groups each joined with "|" in one cell. A data set whose policies may not be read gets
    /// one row with only its id and name.
    /// </summary>
    public sealed class PdpPolicyExporter : BaseExporter
    {
        public PdpPolicyExporter(DataExporter exporter, string instance, MelletraDataCache cache, CancellationTokenSource token)
            : base(exporter, instance, cache, token)
        {
            this.SheetName = "PDP Policies";
            this.Header = new List<string>(8);
            this.Header.Add("Data Set Id");
            this.Header.Add("Data Set Name");
            this.Header.Add("PDP Policy Id");
            this.Header.Add("PDP Policy Name");
            this.Header.Add("PDP Policy Type");
            this.Header.Add("Filters");
            this.Header.Add("Users");
            this.Header.Add("User Groups");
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
                if (!await this.Cache.GetPdpEnabled(dataSet.Id))
                {
                    continue;
                }

                List<PdpPolicy> policies = await this.Cache.GetPdpPolicy(dataSet.Id, true);
                if (policies == null)
                {
                    // No access to the policies: only what is known of the data set is written.
                    this.AddField(dataSet.Id);
                    this.AddField(dataSet.Name, true);
                    this.EmptyFields(6);
                    this.WriteRow();
                    continue;
                }

                foreach (PdpPolicy policy in policies)
                {
                    this.AddField(dataSet.Id);
                    this.AddField(dataSet.Name, true);
                    this.AddField(policy.PdpPolicyId);
                    this.AddField(policy.Name, true);
                    this.AddField(policy.Type);
                    // A filter reads "name operator values", e.g. "REGION EQUALS East,West"; a negated
                    // one starts with "NOT".
                    this.AddField(string.Join("|", (policy.Parameters ?? new List<Parameter>(0)).Select(p => string.Format("{0}{1} {2} {3}", p.Not == true ? "NOT " : "", p.Name, p.Operator, p.Values != null ? string.Join(",", p.Values) : p.Value))), true);
                    this.AddField(string.Join("|", (policy.UserIds ?? new List<int>(0)).Select(id => this.GetUserName(users, id))), true);
                    this.AddField(string.Join("|", (policy.GroupIds ?? new List<int>(0)).Select(id => this.GetGroupName(groups, id))), true);
                    this.WriteRow();
                }
            }

            this.EndAddData();
        }
    }
}
