/*
 * These tests check how ContentCommand.Parse reads a worksheet row, a list of cells in column
 * order, and which rows IsValid rejects for each command family. Before each test, the constructor
 * saves an offline connection for each of the two domains, and Dispose runs after the test,
 * because xUnit makes a new instance of the class for every test. Row checks that belong to the
 * migration, publication group and policy commands do not fail IsValid. Those messages go into the
 * options' ErrorMessage instead. The last test also fills a real Excel sheet and counts rows
 * through CommandExecuter and ProgressDlg.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Melletra.DotNetCore.Connections.Account;
using Melletra.DotNetCore.Connections.Auth;
using SylaTra.Controls;
using SylaTra.Domain;
using SylaTra.Utilities;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace SylaTra.Tests
{
    /// <summary>
    /// The rules EXECUTE rests on: how ContentCommand reads a row and which rows it refuses, per command family.
    /// Rows name two saved (offline) connections, src.example and dst.example, in an emptied registry.
    /// </summary>
    public sealed class CommandRulesTests : IDisposable
    {
        private const string Src = "src.example", Dst = "dst.example";
        /// <summary>
        /// Field initializers run before the constructor body, so this driver exists before the
        /// connections are saved. It is created with start: false and is disposed after each test.
        /// </summary>
        private readonly ModuleDriver _isolation = new ModuleDriver(start: false);

        public CommandRulesTests()
        {
            // The saved domains are what the validation checks a row's domain against, as the "No
            // connection exists" message for other.example shows.
            foreach (string domain in new[] { Src, Dst })
                MelletraAccount.Save(new MelletraConnection { Domain = domain, Username = "a@b.example", ApiKey = "key", UseApiKey = true, UserRole = "admin" });
        }

        public void Dispose() => _isolation.Dispose();

        /// <summary>
        /// The cells follow the sheet's order: Active, Command, Source Domain, Source Info,
        /// Destination Domain, Destination Info and Options, followed by any columns specific to
        /// the command.
        /// </summary>
        private static ContentCommand Row(params object[] cells) => ContentCommand.Parse(cells.ToList());

        /// <summary>
        /// Returns null for a valid row and the row's Result text otherwise, so the assertions can
        /// look for parts of the message.
        /// </summary>
        private static string Error(params object[] cells)
        {
            ContentCommand cmd = Row(cells);
            return cmd.IsValid() ? null : cmd.Result;
        }

        [Fact]
        public void CommandWordMustBeKnown()
        {
            Assert.Contains("You must enter a 'Command'", Error(true, "", Src, "1", "", "", ""));
            Assert.Contains("'updatecard' is not valid", Error(true, "updatecard", Src, "1", Dst, "2", ""));
            // The help once named this command "changeparent".
            Assert.Contains("'changeparent' is not valid", Error(true, "changeparent", Src, "Page", "", "", ""));
            // Command words match regardless of case; the job tests use "changeparentpage" for the
            // same command.
            Assert.Null(Error(true, "ChangeParentPage", Src, "Page", "", "", ""));
            // A valid command word is still rejected when its source domain has no saved
            // connection.
            Assert.Contains("No connection exists for Source Domain 'other.example'", Error(true, "deletedataset", "other.example", "ds", "", "", ""));
        }

        [Fact]
        public void UserCommands()
        {
            // Options are name=value pairs separated by '|'. After Options come Full Name, Email
            // and User Type, two more columns, and then the employee number "42".
            Assert.Null(Error(true, "adduser", Src, "", "", "", "sendnotification=true|addusertodirectsignonlist=false", "Ann Lee", "ann@x.example", "Editor", "", "", "42"));
            // A bracketed placeholder such as "[full_name]" counts as a missing name.
            Assert.Contains("'Full Name' is required", Error(true, "adduser", Src, "", "", "", "", "[full_name]", "ann@x.example", "Editor"));
            Assert.Contains("'Boss' is not a valid 'User Type'", Error(true, "adduser", Src, "", "", "", "", "Ann Lee", "ann@x.example", "Boss"));
            // The employee number column is rejected when it is not a plain number, as with "4x2".
            Assert.Contains("'4x2' is not a valid employee number", Error(true, "adduser", Src, "", "", "", "", "Ann Lee", "ann@x.example", "editor", "", "", "4x2"));
            // updateuser reads one more column (groups to remove) before the password.
            ContentCommand update = Row(true, "updateuser", Src, "ann@x.example", "", "", "", "Ann Lee", "ann@x.example", "editor", "", "", "", "Sales", "Ops", "pw");
            Assert.True(update.IsValid());
            // Because of the extra column, the groups to add, the groups to remove and the
            // password fall on the last three cells.
            Assert.Equal(new[] { "Sales", "Ops", "pw" }, new[] { update.AddUserOptions.AddGroupIdOrName, update.AddUserOptions.RemoveGroupIdOrName, update.AddUserOptions.Password });

            Assert.Null(Error(true, "deleteuser", Src, "ann@x.example", "", "", ""));
            Assert.Null(Error(true, "copyuser", Src, "ann@x.example", Dst, "", "sendnotification=true"));
            // copyuser needs a destination domain, but copyusergroup also needs the Destination
            // Info.
            Assert.Contains("'Destination Domain' is required", Error(true, "copyuser", Src, "ann@x.example", "", "", ""));
            Assert.Contains("'Destination Info' is required", Error(true, "copyusergroup", Src, "Sales", Dst, "", ""));
            // The message lists the four options that are accepted.
            Assert.Contains("'Option' notify is not a valid option. Please use addtoexistingpage, allowduplicate, sendnotification, or addusertodirectsignonlist",
                Error(true, "syncusergroup", Src, "Sales", Dst, "Sales", "notify=true"));
        }

        [Fact]
        public void ContentCommands()
        {
            // synccard carries the data set column as copycard does.
            foreach (string word in new[] { "copycard", "synccard" })
                Assert.Equal("ds-9", Row(true, word, Src, "1", Dst, "2", "", "ds-9").AddCardOptions?.DataSetId);
            Assert.Contains("'Destination Domain' is required", Error(true, "synccard", Src, "1", "", "2", ""));
            Assert.Contains("No connection exists for Destination Domain 'other.example'", Error(true, "copypage", Src, "P", "other.example", "Q", ""));
            Assert.Contains("'Destination Info' is required", Error(true, "syncpage", Src, "P", Dst, "", ""));
            // changedataset needs the data set id but no destination domain; createpage and deletedataset need neither.
            Assert.Null(Error(true, "changedataset", Src, "1", "", "ds-1", ""));
            // changedataset takes the data set id from Destination Info, so an empty Destination
            // Info fails even though no destination domain is needed.
            Assert.Contains("'Destination Info' is required", Error(true, "changedataset", Src, "1", "", "", ""));
            Assert.Null(Error(true, "createpage", Src, "New page", "", "", "allowduplicate"));
            Assert.Null(Error(true, "deletedataset", Src, "ds-1", "", "", ""));

            ContentCommand copy = Row(true, "copypage", Src, "P", Dst, "Q", "allowduplicate=TRUE|addtoexistingpage=false");
            // Options keeps only the options set to true. The "TRUE" value is matched regardless
            // of case, and addtoexistingpage=false is dropped.
            Assert.Equal(new[] { "allowduplicate" }, copy.Options);
            Assert.Contains("'Option' bogus is not a valid option", Error(true, "copypage", Src, "P", Dst, "Q", "bogus"));
        }

        [Fact]
        public void MigrationAndPdpCommands()
        {
            // These need no destination; their own columns are checked by the executer through ErrorMessage.
            ContentCommand share = Row(true, "sharepage", Src, "", "", "", "", "7", "Group", "", "Page", "12");
            // IsValid passes even though the Page Id column, the one after "Group", is empty. The
            // problem shows up only in ErrorMessage.
            Assert.True(share.IsValid());
            Assert.Contains("'Page Id' is required", share.AddPageOptions.ErrorMessage);
            // Filling that column with "101" clears the message, even though the row has one cell
            // fewer.
            Assert.Empty(Row(true, "sharepage", Src, "", "", "", "", "7", "Group", "101", "Page").AddPageOptions.ErrorMessage);

            // "[none]" in the publication group column counts as missing.
            Assert.Contains("'Publication Group Id' is required", Row(true, "deletepublicationgroup", Src, "", "", "", "", "[none]").AddDeletePubGroupOptions.ErrorMessage);
            Assert.Empty(Row(true, "createpublicationgroup", Src, "", "", "", "", "7", "Group", "{}").AddDeletePubGroupOptions.ErrorMessage);

            object[] policy = { true, "updatepolicy", Src, "", "", "", "", "ds-1", "Sales", "3", "East", "Region", "East", "", "", "", "" };
            Assert.True(Row(policy).IsValid());
            Assert.Empty(Row(policy).AddCreatePolicyOptions.ErrorMessage);
            // The cell at index 10 holds the policy name, and here it is emptied.
            policy[10] = "";
            Assert.Contains("'Policy Name' is required", Row(policy).AddCreatePolicyOptions.ErrorMessage);
            // The exporter writes "All Rows" policies with no filter value; they must still run.
            object[] allRows = { true, "deletepolicy", Src, "", "", "", "", "ds-1", "Sales", "4", "Everyone", "All Rows", "" };
            // With "All Rows" as the filter field, an empty filter value is accepted.
            Assert.Empty(Row(allRows).AddCreatePolicyOptions.ErrorMessage);
            allRows[11] = "Region";
            // Any other filter field needs the value in the next cell.
            Assert.Contains("'FilterField Value' is required", Row(allRows).AddCreatePolicyOptions.ErrorMessage);
        }

        [Fact]
        public void OnlyActiveRowsRunAndResultsAreCellValues()
        {
            // A row with only six cells, one short of Options, gives null from Parse instead of a
            // command.
            Assert.Null(Row(true, "deleteuser", Src, "x", "", ""));
            // Only the boolean true and the text "True" count as active. The number 1.0 does not.
            Assert.Equal(new[] { true, true, false, false, false },
                new object[] { true, "True", false, "FALSE", 1.0 }.Select(a => Row(a, "deleteuser", Src, "x", "", "", "").Active));

            // This part drives a real Excel instance through interop.
            var excel = new Excel.Application();
            var sheet = (Excel.Worksheet)excel.Workbooks.Add().ActiveSheet;
            // The rows are a header, an active row and an inactive row, an empty row, and another
            // active row.
            object[][] rows =
            {
                new object[] { "Active", "Command", "Source Domain", "Source Info", "Destination Domain", "Destination Info", "Options" },
                new object[] { "TRUE", "deletedataset", Src, "ds-1" },
                new object[] { "FALSE", "deletedataset", Src, "ds-2" },
                new object[] { },
                new object[] { "TRUE", "createpage", Src, "New page" },
            };
            // Excel cell indexes start at 1, hence the r + 1 and c + 1.
            for (int r = 0; r < rows.Length; r++)
                for (int c = 0; c < rows[r].Length; c++)
                    ((Excel.Range)sheet.Cells[r + 1, c + 1]).Value = rows[r][c];
            var parser = new ExcelParser();
            parser.Parse(excel);
            // Row 2 is the first row under the header.
            parser.CurrentRow = 2;
            CommandExecuter executer = CommandExecuter.GetInstance();
            using (var dlg = new ProgressDlg(executer, false, null, true))
            {
                executer.Initialize(dlg, parser);
                // For these rows, the dialog's labels are expected to report two commands to run.
                Assert.Contains("execute 2 Melletra command(s)", string.Join(" ", dlg.Controls.OfType<Label>().Select(l => l.Text)));
            }

            // The Output row is written cell by cell: every value must be one a cell takes.
            ContentCommand done = Row(true, "adduser", Src, "", "", "", "", "Ann Lee", "ann@x.example", "Editor");
            done.Result = "Success";
            // If a value has any other type, the failure message gives that type's name.
            Assert.All(done.ToObjectList(), v => Assert.True(v == null || v is string || v is bool || v is DateTime, v?.GetType().Name));
        }
    }
}
