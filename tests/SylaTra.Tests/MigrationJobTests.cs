using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json;
using SellaLor;
using SellaLor.Auth;
using SellaLor.Model.Data;
using SellaLor.Model.PublicationGroups;
using SylaTra.Controls;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace SylaTra.Tests
{
    /// <summary>
    /// Feature Migration ▸ Publication Groups and its EXECUTE, against localhost:8443 (run under xvfb-run).
    /// Each test adds its own publication group (unique filter names), with two data sources, a filter on a
    /// data source the group lacks and a filter with a column but no name, and removes what it made.
    /// </summary>
    public class MigrationJobTests
    {
        private const string Sales = "3f2a1c40-0a11-4b6e-9c01-5a1e00000001", Customers = "3f2a1c40-0a11-4b6e-9c01-5a1e00000002";

        [Fact]
        public void Migration_WritesShareFilterAndPublicationGroupSheets()
        {
            using (var driver = new ModuleDriver())
            using (var run = new Run(driver))
            {
                Assert.Equal(new[]
                {
                    new[] { "False", "sharepage", ModuleDriver.DomainA, "", "", "", "", run.Id, run.Title, "3005", "Operations", "1004", "Jordan Kim", "", "" },
                    new[] { "False", "sharepage", ModuleDriver.DomainA, "", "", "", "", run.Id, run.Title, "3005", "Operations", "", "", "2001", "Sales Team" },
                }, run.Rows("PG Migration - Pages"));

                // A filter on a data source the group lacks writes no row (no row shifts out of its columns);
                // an "All Rows" filter has no value.
                List<string[]> filters = ModuleDriver.Rows(driver.Sheet("PG Migration - Filters")).Skip(1).ToList();
                Assert.All(filters, r => Assert.Equal("updatepolicy", r[1]));
                string[] user = filters.Single(r => r[10] == "Jordan Kim-" + run.Name), group = filters.Single(r => r[10] == "Sales Team-" + run.Name + "all");
                Assert.Equal(new[] { Sales, "Sales", "", "Jordan Kim-" + run.Name, "Region" }, user.Skip(7).Take(5));
                Assert.Contains("A|B", user[12]);
                Assert.Equal(new[] { "1004", "Jordan Kim", "", "" }, user.Skip(13));
                Assert.Equal(new[] { Customers, "Customers", "", "Sales Team-" + run.Name + "all", "All Rows", "", "", "", "2001", "Sales Team" }, group.Skip(7));
                Assert.Equal(4, run.Rows("PG Migration - Filters").Count);

                // The group's contents, kept for createpublicationgroup, are JSON with both data sources.
                string[] publicationGroup = run.Rows("PG Migration").Single();
                Assert.Equal("deletepublicationgroup", publicationGroup[1]);
                var contents = JsonConvert.DeserializeObject<CreatePublicationGroup>(publicationGroup[9]);
                Assert.Equal(run.Title, contents.Title);
                Assert.Equal(new[] { Sales, Customers }, contents._Sources.Select(s => s.DS.DataSourceId));
            }
        }

        [Fact]
        public void MigrationSheets_Execute_ShareThePagesAndMakeThePolicies()
        {
            using (var driver = new ModuleDriver())
            using (var run = new Run(driver))
            {
                foreach (string sheet in new[] { "PG Migration - Pages", "PG Migration - Filters", "PG Migration" })
                {
                    Excel.Worksheet commands = driver.Sheet(sheet);
                    driver.Do(() =>
                    {
                        commands.Activate();
                        List<string[]> rows = ModuleDriver.Rows(commands);
                        for (int r = 1; r < rows.Count; r++)
                            if (run.Mine(rows[r]))
                                ((Excel.Range)commands.Cells[r + 1, 1]).Value = "TRUE";
                    });
                    int count = run.Rows(sheet).Count;
                    Assert.Equal(string.Format("Finished executing {0} command(s): {0} succeeded, 0 failed", count), run.Progress("ExecuteFeatureMigrationRibbonButton", false));
                    Assert.All(ModuleDriver.Rows(driver.Sheet(sheet + "Output")).Skip(1), r => Assert.StartsWith("Success - ", r[0]));
                }

                var access = run.Client.Resources.GetPageAccessAsync(CancellationToken.None, 3005).Result;
                Assert.Contains(access.Users, u => u.Id == 1004);
                Assert.Contains(access.Groups, g => g.Id == 2001);
                List<PdpPolicy> policies = run.Client.DataSets.GetPdpPoliciesAsync(CancellationToken.None, Sales).Result;
                PdpPolicy user = policies.Single(p => p.Name == "Jordan Kim-" + run.Name), group = policies.Single(p => p.Name == "Sales Team-" + run.Name);
                Assert.Equal(new[] { 1004 }, user.UserIds);
                Assert.Equal(new[] { 2001 }, group.GroupIds);
                Assert.Equal(new[] { "A", "B" }, user.Parameters.Single(p => p.Name == "Region").Values);
                PdpPolicy open = run.Client.DataSets.GetPdpPoliciesAsync(CancellationToken.None, Customers, true).Result.Single(p => p.Type == "open");
                Assert.Contains(1004, open.UserIds);
                Assert.Contains(2001, open.GroupIds);
                Assert.DoesNotContain(run.Client.PublicationGroups.GetPublicationGroupsAsync(CancellationToken.None).Result, g => g.Id.ToString() == run.Id);
            }
        }

        /// <summary>
        /// Saves a connection, adds the publication group and runs the migration export; on Dispose removes
        /// the group, the policies named after it and what it added to the open policy.
        /// </summary>
        private sealed class Run : IDisposable
        {
            private readonly ModuleDriver _driver;
            private readonly PdpPolicy _open;
            public readonly MelletraClient Client;
            public readonly string Name = "M" + Guid.NewGuid().ToString("N").Substring(0, 8), Title, Id;

            public Run(ModuleDriver driver)
            {
                _driver = driver;
                Client = new MelletraClient(new SellaLorTokenAuth(ModuleDriver.SaveConnection().ApiKey), ModuleDriver.DomainA);
                _open = Client.DataSets.GetPdpPoliciesAsync(CancellationToken.None, Customers, true).Result.Single(p => p.Type == "open");
                Title = "Migration " + Name;
                Client.PublicationGroups.CreatePublicationGroupAsync(CancellationToken.None, JsonConvert.DeserializeObject<CreatePublicationGroup>(
                    "{'title':'" + Title + "','landingPage':3005,'pages':[3005],'filters':[{'name':'" + Name + "','column':'Region','dataSourceId':'" + Sales + "'}," +
                    "{'name':'" + Name + "all','column':null,'dataSourceId':'" + Customers + "'},{'name':'" + Name + "x','column':'Region','dataSourceId':'3f2a1c40-0a11-4b6e-9c01-5a1e00000005'}," +
                    "{'name':null,'column':'Region','dataSourceId':'" + Sales + "'}]," +
                    "'groups':[{'name':'G','emails':['jordan.kim@sylatra.example'],'groupIds':[2001],'vars':{'" + Name + "':{'values':['A','B']},'" + Name + "x':{'values':['C']}}}]," +
                    "'sources':[{'all':true,'ds':{'dataSourceId':'" + Sales + "'}},{'all':true,'ds':{'dataSourceId':'" + Customers + "'}}]}")).Wait();
                Id = Client.PublicationGroups.GetPublicationGroupsAsync(CancellationToken.None).Result.Single(g => g.Title == Title).Id.ToString();
                Assert.StartsWith("Finished exporting data from Melletra", Progress("PublicationGroupsRibbonButton", true));
            }

            /// <summary>The sheet's rows below its header that belong to this run's group.</summary>
            public List<string[]> Rows(string sheet) => ModuleDriver.Rows(_driver.Sheet(sheet)).Skip(1).Where(Mine).ToList();

            /// <summary>A row of this run's group: its id, or (on the filters sheet) a policy named after its filters.</summary>
            public bool Mine(string[] row) => row[7] == Id || (row.Length > 10 && row[10].Contains("-" + Name));

            /// <summary>
            /// Clicks the ribbon button, presses Start on the progress dialog (and OK on the connection pick),
            /// waits for the end, closes the dialog and returns its last message.
            /// </summary>
            public string Progress(string button, bool pickConnection)
            {
                Task pick = pickConnection ? _driver.WhenFormOpens<MelletraConnectionDlg>(d => ModuleDriver.Find<Button>(d, b => b.Text == "OK").PerformClick()) : Task.CompletedTask;
                string message = _driver.RunProgress(button);
                pick.Wait();
                return message;
            }

            public void Dispose()
            {
                if (Client.PublicationGroups.GetPublicationGroupsAsync(CancellationToken.None).Result.Any(g => g.Id.ToString() == Id))
                    Client.PublicationGroups.DeletePublicationGroupAsync(CancellationToken.None, int.Parse(Id)).Wait();
                foreach (PdpPolicy policy in Client.DataSets.GetPdpPoliciesAsync(CancellationToken.None, Sales).Result.Where(p => p.Name.Contains("-" + Name)))
                    Client.DataSets.DeletePdpPolicyAsync(CancellationToken.None, Sales, policy.PdpPolicyId.ToString()).Wait();
                Client.DataSets.UpdatePdpPolicyAsync(CancellationToken.None, Customers, _open.PdpPolicyId, _open).Wait();
                Client.Dispose();
            }
        }
    }
}
