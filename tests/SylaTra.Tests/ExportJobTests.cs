/*
 * UI tests that click through the Excel add-in's export and push-edits flow, then compare the
 * sheets with what an SDK client reads from the same instance. Run registers a hook for the export
 * dialog that picks domain A, ticks the requested data types and posts the button click; it then
 * returns the progress dialog's final message. Cells reads chosen columns into pipe-joined strings
 * through Join, so whole sheets compare as sequences. Cell addresses the Users sheet for edits.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using SellaLor;
using SellaLor.Auth;
using SellaLor.Model.User;
using SylaTra.Controls.ExportData;
using SylaTra.Utilities;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace SylaTra.Tests
{
    /// <summary>
    /// Export SylaTra Data and Push Edits, clicked through the ribbon and the export dialog
    /// against instance A (8443); the sheets are checked against the instance read through the SDK.
    /// </summary>
    public class ExportJobTests
    {
        private static readonly CancellationToken None = CancellationToken.None;

        [Fact]
        public void Export_WritesEachTypeAsTheInstanceHoldsItOnTheNextFreeSheet()
        {
            using (var driver = new ModuleDriver())
            using (MelletraClient client = Sdk())
            {
                // One run exports four types at once; only the start of the message is checked.
                Assert.StartsWith("Finished exporting", Run(driver, "Export", DataExporter.User, DataExporter.Groups, DataExporter.GroupDetails, DataExporter.Page));
                // Exporting users again while a Users sheet exists writes to the next free name,
                // Users (1), which must match the first copy cell for cell.
                Run(driver, "Export", DataExporter.User);

                // System users are left out. The sheet's columns 0, 1 and 4 hold the id, display
                // name and email.
                List<User> users = client.Users.GetUsersAsync(None).Result.Where(u => !u.SystemUser).ToList();
                Assert.Equal(users.Select(u => Join(u.Id, u.DisplayName, u.EmailAddress)), Cells(driver, "Users", 0, 1, 4));
                Assert.Equal(Cells(driver, "Users", 0, 1, 2, 3, 4, 5, 6), Cells(driver, "Users (1)", 0, 1, 2, 3, 4, 5, 6));
                var groups = client.Groups.GetAllGroupsAsync(None).Result;
                // A group with null UserIds counts as zero members. The membership sheet has one
                // row per group and member id.
                Assert.Equal(groups.Select(g => Join(g.Id, g.Name, g.UserIds?.Count ?? 0)), Cells(driver, "Groups", 0, 1, 2));
                Assert.Equal(groups.SelectMany(g => (g.UserIds ?? new List<long>()).Select(id => Join(g.Id, id))), Cells(driver, "Groups and Users", 0, 2));
                // Asks for up to 10000 pages from offset 0 in a single call.
                var pages = client.Resources.GetPageAdminSummaryAsync(None, 10000, 0).Result.PageAdminSummaries;
                Assert.Equal(pages.Select(p => Join(p.PageId, p.PageTitle, p.CardCount)), Cells(driver, "Pages", 0, 1, 7));

                // Publication groups look their user groups up one at a time; the policies then read all groups.
                Run(driver, "Export", DataExporter.PublicationGroups, DataExporter.PdpPolicies);
                Assert.Contains("All Rows|Finance", Cells(driver, "PDP Policies", 3, 7));
            }
        }

        [Fact]
        public void PushEdits_SendsAnEditedTitle_MarksAnEmptyEmail_CountsAnIdThatIsNoUser()
        {
            using (var driver = new ModuleDriver())
            using (MelletraClient client = Sdk())
            {
                string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
                // The title starts as Before, so a changed title shows the push reached the
                // server.
                User user = client.Users.CreateUserAsync(None, new UserRequest
                {
                    DisplayName = "Push " + tag, Role = "Participant", Detail = new SimpleUserDetail { Email = "push." + tag + "@sylatra.example", Title = "Before" },
                }).Result;
                try
                {
                    Run(driver, "Export", DataExporter.User);
                    // Rows includes the header as element 0, so list index i is sheet row i + 1 in
                    // Excel's 1-based numbering.
                    List<string[]> rows = driver.Do(() => ModuleDriver.Rows(driver.Sheet("Users")));
                    // edited is the new user's sheet row. other is row 2, or row 3 when the user
                    // is on row 2; for a user at index 5, edited is 6 and other is 2.
                    int edited = rows.FindIndex(r => r[0] == user.Id.ToString()) + 1, other = edited == 2 ? 3 : 2;
                    // The first of rows 2 to 4 that is neither edited nor other, e.g. 4 when
                    // edited is 2 and other is 3.
                    int notUser = new[] { 2, 3, 4 }.First(r => r != edited && r != other);
                    // other - 1 turns the sheet row back into a list index; element 4 is the
                    // email, which is sheet column 5.
                    string otherEmail = rows[other - 1][4];
                    driver.Do(() =>
                    {
                        // Three edits: a new title for the test user, an emptied email on another
                        // row and a non-numeric id on a third.
                        Cell(driver, edited, 3).Value = "After " + tag;
                        Cell(driver, other, 5).Value = null;
                        Cell(driver, notUser, 1).Value = "id " + tag;
                    });

                    // The title change is the one update; the empty email and the bad id are the
                    // two errors.
                    Assert.Equal("0 user(s) created, 1 user(s) updated with 2 errors.", Run(driver, "Push Edits"));
                    Assert.Equal("After " + tag, client.Users.GetUserAsync(None, user.Id).Result.Title);
                    // The emptied email was not sent, so the server still has the old address.
                    Assert.Equal(otherEmail, client.Users.GetUserAsync(None, long.Parse(rows[other - 1][0])).Result.EmailAddress);
                    // The failing cell is coloured red, and the updated row's id cell green.
                    Assert.Equal(Color.Red, driver.Do(() => Cell(driver, other, 5).Interior.Color));
                    Assert.Equal(Color.Green, driver.Do(() => Cell(driver, edited, 1).Interior.Color));
                }
                finally
                {
                    client.Users.DeleteUserAsync(None, user).Wait();
                }
            }
        }

        /// <summary>
        /// Export SylaTra Data ▸ (the data types checked) ▸ the button ▸ Start, then Close once done;
        /// returns the progress dialog's final message.
        /// </summary>
        private static string Run(ModuleDriver driver, string button, params string[] types)
        {
            // Registered before the ribbon click, so the handler runs when the export dialog
            // opens.
            driver.WhenFormOpens<ExportMelletraDataDlg>(dlg =>
            {
                ModuleDriver.Find<ComboBox>(dlg).SelectedItem = ModuleDriver.DomainA;
                var list = ModuleDriver.Find<CheckedListBox>(dlg);
                foreach (string type in types)
                    list.SetItemChecked(list.Items.IndexOf(type), true);
                // Posted: the button opens the modal progress dialog.
                dlg.BeginInvoke((Action)(() => ModuleDriver.Find<Button>(dlg, b => b.Text == button && b.Visible).PerformClick()));
            });
            // Clicks the ribbon button and waits through the progress dialog.
            return driver.RunProgress("ExportDataRibbonButton");
        }

        /// <summary>The given columns (0-based) of each row below the sheet's header, joined.</summary>
        private static IEnumerable<string> Cells(ModuleDriver driver, string sheet, params int[] columns) =>
            driver.Do(() => ModuleDriver.Rows(driver.Sheet(sheet))).Skip(1).Select(r => Join(columns.Select(c => r[c]).ToArray()));

        /// <summary>
        /// Always addresses the Users sheet, with 1-based row and column as Excel expects.
        /// </summary>
        private static Excel.Range Cell(ModuleDriver driver, int row, int column) => (Excel.Range)driver.Sheet("Users").Cells[row, column];

        private static string Join(params object[] values) => string.Join("|", values);

        /// <summary>
        /// Uses the API key of the connection the driver saves for domain A, so the SDK reads the
        /// same instance the add-in exports.
        /// </summary>
        private static MelletraClient Sdk() => new MelletraClient(new SellaLorTokenAuth(ModuleDriver.SaveConnection().ApiKey), ModuleDriver.DomainA);
    }
}
