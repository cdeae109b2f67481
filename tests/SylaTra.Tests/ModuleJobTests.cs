/*
 * Drives the add-in through ModuleDriver as a user would: it clicks ribbon controls, answers
 * dialogs and reads the workbook, the registry and private module fields, then checks what the
 * module did. The startup test checks the tab and startup steps. The connection test saves a
 * connection and reactivates a workbook to flip the buttons. The commands test clicks each insert
 * button twice on a fresh sheet. The settings tests change both flags and restart the module, and
 * the help test opens the help dialog and the About dialog from the gallery. Reflection helpers
 * map ribbon groups back to the module's field names, so expectations name designer fields rather
 * than captions.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AddinExpress.MSO;
using Melletra.DotNetCore.UI.Controls.About;
using Microsoft.Win32;
using SylaTra.Controls;
using SylaTra.Domain;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace SylaTra.Tests
{
    /// <summary>The module started as ExcelHost starts it (run under xvfb-run).</summary>
    public class ModuleJobTests
    {
        /// <summary>
        /// Per-user browser emulation key; startup is expected to write an "Excel.exe" value here.
        /// </summary>
        private const string Emulation = @"SOFTWARE\Microsoft\Internet Explorer\MAIN\FeatureControl\FEATURE_BROWSER_EMULATION";
        /// <summary>
        /// Header row that every insert-commands button except ManagePdp writes at the top of a
        /// sheet.
        /// </summary>
        private static readonly string[] CommandHeader = { "Active", "Command", "Source Domain", "Source Info", "Destination Domain", "Destination Info", "Options" };

        [Fact]
        public void Start_ShowsTabAndRunsStartupSteps()
        {
            // The value is deleted first, so the later wait can only succeed once this module's
            // startup has written it again.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Emulation))
                key.DeleteValue("Excel.exe", false);
            using (var driver = new ModuleDriver())
            {
                ADXRibbonTab tab = driver.Ribbon<ADXRibbonTab>("SylaTraRibbon");
                Assert.Equal("SylaTra", tab.Caption);
                // The driver empties the add-in's registry, so both settings flags are off and
                // only these three groups are visible.
                Assert.Equal(new[] { "AccountRibbonGroup", "ExportDataRibbonGroup", "HelpRibbonGroup" }, VisibleGroups(driver));
                // The startup thread builds the About dialog after the connection cache and before the browser emulation value.
                driver.WaitFor(() => Field(driver, "_aboutDlg") != null && Registry.CurrentUser.OpenSubKey(Emulation)?.GetValue("Excel.exe") != null, "the startup steps");
                Assert.Equal(11000, Registry.CurrentUser.OpenSubKey(Emulation).GetValue("Excel.exe"));
                Assert.Null(driver.Do(() => Application.OpenForms.OfType<Form>().FirstOrDefault(f => f.GetType().Name == "CheckForNewerVersionDlg")));
            }
        }

        [Fact]
        public void WorkbookActivate_FollowsWhetherAConnectionExists()
        {
            using (var driver = new ModuleDriver())
            {
                var connect = driver.Ribbon<ADXRibbonButton>("ConnectButton");
                string[] actions = { "ExportDataRibbonButton", "ExecuteCommandsRibbonButton", "ExecuteFeatureMigrationRibbonButton" };
                // No saved connection exists yet, so the check settles on the connect caption and
                // leaves every action button disabled.
                driver.WaitFor(() => connect.Caption == "Connect to Melletra", "the connection check");
                Assert.True(connect.Enabled);
                Assert.All(actions, b => Assert.False(driver.Ribbon<ADXRibbonButton>(b).Enabled));

                ModuleDriver.SaveConnection();
                // Saving alone changes nothing on the ribbon; activating another workbook makes
                // the module check for a connection again.
                driver.Do(() => driver.Excel.Workbooks.Add().Activate());
                driver.WaitFor(() => connect.Caption == "Connected", "the connection check");
                Assert.All(actions, b => Assert.True(driver.Ribbon<ADXRibbonButton>(b).Enabled));
            }
        }

        [Fact]
        public void InsertCommands_EachButtonWritesHeaderOnceAndTemplateOnNextFreeLine()
        {
            using (var driver = new ModuleDriver())
            {
                var buttons = new Dictionary<string, List<string>>
                {
                    ["AddUserRibbonButton"] = ContentCommand.AddUserCommand,
                    ["UpdateUserRibbonButton"] = ContentCommand.UpdateUserCommand,
                    ["DeleteUserRibbonButton"] = ContentCommand.DeleteUserCommand,
                    ["CopyUserRibbonButton"] = ContentCommand.CopyUserCommand,
                    ["CopyUserGroupRibbonButton"] = ContentCommand.CopyUserGroupCommand,
                    ["SyncUserGroupRibbonButton"] = ContentCommand.SyncUserGroupCommand,
                    ["CopyCardRibbonButton"] = ContentCommand.CopyCardCommand,
                    ["SyncCardRibbonButton"] = ContentCommand.SyncCardCommand,
                    ["ChangeDatasetRibbonButton"] = ContentCommand.ChangeDatasetCommand,
                    ["CopyPageRibbonButton"] = ContentCommand.CopyPageCommand,
                    ["SyncPageRibbonButton"] = ContentCommand.SyncPageCommand,
                    ["ChangeParentRibbonButton"] = ContentCommand.ChangeParentPageCommand,
                    ["CreatePageRibbonButton"] = ContentCommand.CreatePageCommand,
                    ["DeleteDataSetRibbonButton"] = ContentCommand.DeleteDataSetCommand,
                    ["ManagePdpRibbonButton"] = ContentCommand.UpdatePDPPolicyCommand,
                };
                foreach (var button in buttons)
                {
                    // A newly added sheet becomes the active one, so each button writes on an
                    // empty sheet.
                    Excel.Worksheet sheet = driver.Do(() => (Excel.Worksheet)driver.Book.Sheets.Add());
                    driver.Click(button.Key).Wait();
                    // The second click must append its template on the next free line without
                    // writing the header again. The expected result is three rows: header,
                    // template, template.
                    driver.Click(button.Key).Wait();
                    IEnumerable<string> header = button.Key == "ManagePdpRibbonButton" ? ContentCommand.UpdatePDPPolicyCommandHeader : CommandHeader;
                    // Rows pads every row to the width of the used range. Text strips those
                    // trailing empty cells, so templates of different lengths still compare equal.
                    Assert.Equal(new[] { Text(header), Text(button.Value), Text(button.Value) }, ModuleDriver.Rows(sheet).Select(Text));
                }
            }
        }

        [Fact]
        public void Settings_ShowAndHideGroupsAndStayAfterRestart()
        {
            using (var driver = new ModuleDriver())
            {
                SetFlags(driver, true);
                Assert.Equal(new[] { "AccountRibbonGroup", "ExportDataRibbonGroup", "InsertCommandsRibbonGroup", "FeatureMigrationRibbonGroup", "HelpRibbonGroup" }, VisibleGroups(driver));
                // Start creates a new Excel instance and module that read the settings back from
                // the registry, which is how a restart is simulated.
                driver.Start();
                Assert.Contains("InsertCommandsRibbonGroup", VisibleGroups(driver));
                Assert.Contains("FeatureMigrationRibbonGroup", VisibleGroups(driver));

                SetFlags(driver, false);
                driver.Start();
                Assert.Equal(new[] { "AccountRibbonGroup", "ExportDataRibbonGroup", "HelpRibbonGroup" }, VisibleGroups(driver));
            }
        }

        [Fact]
        public void Help_DocumentationShowsItsThreeTablesAndAboutOpens()
        {
            using (var driver = new ModuleDriver())
            {
                SetFlags(driver, true);
                var gallery = driver.Ribbon<ADXRibbonGallery>("HelpRibbonGallery");
                // The first gallery item opens the help dialog. The waiter below only starts after
                // this action has returned.
                driver.Post(() => gallery.PerformAction(0)).Wait();
                HelpDlg help = driver.WhenFormOpens<HelpDlg>().Result;
                // The grids fill after the dialog shows, so the test waits until both have rows
                // before reading them.
                driver.WaitFor(() => Rows(help, "gridControl") > 0 && Rows(help, "migrationGridControl") > 0, "the command tables");
                // The Change Parent row must name its command, "changeparentpage", in one of its
                // cells.
                Assert.Contains("changeparentpage", driver.Do(() => Grid(help, "gridControl").Rows.Cast<DataGridViewRow>()
                    .Select(r => string.Join(" ", r.Cells.Cast<DataGridViewCell>().Select(c => c.Value))).Single(r => r.StartsWith("Change Parent"))));
                // Mono's WebBrowser has no engine (DocumentText reads back ""): the export help is checked as the page it is given.
                Assert.True(driver.Do(() => help.Controls.Find("ExportTab", true)[0].Visible));
                using (var page = new System.IO.StreamReader(typeof(HelpDlg).Assembly.GetManifestResourceStream("SylaTra.Resources.ExportAdminDataHelp.html")))
                    Assert.Contains("Export", page.ReadToEnd());

                // The About item is used only after the module has built its About dialog.
                driver.WaitFor(() => Field(driver, "_aboutDlg") != null, "the startup steps");
                // The waiter is registered before the click and closes the dialog. The click
                // itself is not awaited, and About.Result only proves that the dialog appeared.
                var about = driver.WhenFormOpens<AboutDlg>(f => f.Close());
                driver.Post(() => gallery.PerformAction(1));
                Assert.NotNull(about.Result);
            }
        }

        /// <summary>Settings ▸ the two flags ▸ OK, as a user does.</summary>
        private static void SetFlags(ModuleDriver driver, bool on)
        {
            // The waiter must exist before the click: Settings is modal, so the posted click
            // finishes only after OK closes it. Only check boxes placed directly on the dialog are
            // set.
            var dialog = driver.WhenFormOpens<SettingsDlg>(dlg =>
            {
                foreach (CheckBox box in dlg.Controls.OfType<CheckBox>())
                    box.Checked = on;
                ModuleDriver.Find<Button>(dlg, b => b.Text == "OK").PerformClick();
            });
            driver.Click("SettingsButton").Wait();
            Assert.NotNull(dialog.Result);
        }

        /// <summary>
        /// For each visible group, in tab order, this finds the first private field of the module
        /// that holds that same object and returns the field's name.
        /// </summary>
        private static string[] VisibleGroups(ModuleDriver driver) =>
            driver.Ribbon<ADXRibbonTab>("SylaTraRibbon").Controls.OfType<ADXRibbonGroup>().Where(g => g.Visible)
                .Select(g => typeof(SylaTraModule).GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).First(f => f.GetValue(driver.Module) == g).Name).ToArray();

        private static object Field(ModuleDriver driver, string name) =>
            typeof(SylaTraModule).GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(driver.Module);

        /// <summary>
        /// Example: the cells "a", "B", "" and "" give "a|b||", which becomes "a|b". All trailing
        /// separators are trimmed, so genuinely empty trailing cells vanish too.
        /// </summary>
        private static string Text(IEnumerable<string> cells) => string.Join("|", cells).TrimEnd('|').ToLower();

        /// <summary>
        /// Controls.Find searches the whole form by name. Find&lt;DataGridView&gt; then looks only
        /// below that control, so the named control must contain the grid rather than be it.
        /// </summary>
        private static DataGridView Grid(Form form, string name) => ModuleDriver.Find<DataGridView>(form.Controls.Find(name, true)[0]);

        private static int Rows(Form form, string name) => Grid(form, name).RowCount;
    }
}
