/*
 * Drives the add-in end to end: each test queues command rows through ribbon buttons, runs them
 * with EXECUTE, compares the Result column of the output sheet, then checks the instances directly
 * through the SDK. Execute is the shared path for every test. Row pairs a ribbon button with the
 * cells written over the template row that button inserts. Email and _tag give every created user
 * and group a name unique to the test instance. Results come back one per active row in sheet
 * order, so the assertions index them by position, and any SDK setup happens before Execute is
 * called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SellaLor;
using SellaLor.Model.Group;
using SellaLor.Model.User;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace SylaTra.Tests
{
    /// <summary>
    /// User and group command rows inserted with the ribbon buttons, filled in and run by EXECUTE
    /// against A (8443) and B (8444); the Result column of "Sheet1Output" and the instances (read through
    /// the SDK) are checked. Every user and group a test makes carries a tag, so tests tolerate a rerun.
    /// </summary>
    public class UserCommandJobTests
    {
        /// <summary>
        /// Both constants come from ModuleDriver; every row and SDK client here targets one of
        /// these two domains, or an unknown domain to provoke the connection error.
        /// </summary>
        private const string A = ModuleDriver.DomainA, B = ModuleDriver.DomainB;
        private static readonly CancellationToken None = CancellationToken.None;
        /// <summary>
        /// Eight hex digits of a fresh Guid; xUnit creates a new instance for each test, so each
        /// test gets its own tag and a rerun does not collide with users or groups left by earlier
        /// runs.
        /// </summary>
        private readonly string _tag = Guid.NewGuid().ToString("N").Substring(0, 8);

        [Fact]
        public void UserCommands_AddUpdateDelete_SkipInactiveRows_ReportInvalidRows_RefuseOutputSheet()
        {
            // Addresses built from the tag; skipped is written only to an inactive row and must
            // never appear on the instance.
            string one = Email("one"), two = Email("two"), three = Email("three"), skipped = Email("skipped");
            string refused = null;
            // The callback runs after the results are read, while the driver is still open and the
            // output sheet is the active one.
            List<string> results = Execute(driver =>
                {
                    // The Output sheet is active after the run: EXECUTE from it is refused.
                    Task<string> box = driver.WhenMessageBoxOpens();
                    driver.Click("ExecuteCommandsRibbonButton");
                    // The message box task was started before the click so the box cannot be
                    // missed; Result blocks until its text is available, and the click's own task
                    // is not waited on.
                    refused = box.Result;
                },
                Row("AddUserRibbonButton", "TRUE", "adduser", A, "", "", "", "sendnotification=true|addusertodirectsignonlist=true", "UC One " + _tag, one, "editor", "Analyst", "555-0199", "4242", "Sales Team|2002", "Pw1!" + _tag),
                Row("AddUserRibbonButton", "TRUE", "adduser", A, "", "", "", "sendnotification=false", "UC Two " + _tag, two, "Participant", "", "", "", "", ""),
                Row("AddUserRibbonButton", "TRUE", "adduser", A, "", "", "", "", "UC Three " + _tag, three, "social", "", "", "", "", ""),
                Row("AddUserRibbonButton", "FALSE", "adduser", A, "", "", "", "", "UC Skipped " + _tag, skipped, "social", "", "", "", "", ""),
                Row("AddUserRibbonButton", "TRUE", "adduser", A, "", "", "", "", "UC No Mail " + _tag, "", "social", "", "", "", "", ""),
                Row("AddUserRibbonButton", "TRUE", "adduser", A, "", "", "", "notify=true", "UC Option " + _tag, Email("option"), "social", "", "", "", "", ""),
                Row("AddUserRibbonButton", "TRUE", "addusers", A, "", "", "", "", "UC Word " + _tag, Email("word"), "social"),
                Row("AddUserRibbonButton", "TRUE", "adduser", "nowhere.sylatra.example", "", "", "", "", "UC Domain " + _tag, Email("domain"), "social"),
                Row("UpdateUserRibbonButton", "TRUE", "updateuser", A, two, "", "", "", "UC Two Renamed " + _tag, two, "privileged", "Lead", "", "", "Finance", "", "Pw2!" + _tag),
                Row("UpdateUserRibbonButton", "TRUE", "updateuser", A, one, "", "", "", "UC One " + _tag, one, "editor", "", "", "", "", "West Region", ""),
                Row("DeleteUserRibbonButton", "TRUE", "deleteuser", A, "UC Three " + _tag, "", ""),
                Row("DeleteUserRibbonButton", "TRUE", "deleteuser", A, three, "", ""));

            // Twelve rows but eleven results: the row with FALSE in its second cell is not run and
            // writes no output row, so from index 3 on each result sits one place before its row,
            // e.g. results[3] belongs to the row with no email address.
            Assert.Equal(11, results.Count);
            Assert.StartsWith("Success - User '" + one + "' created with id", results[0]);
            Assert.StartsWith("Success - User '" + two + "' created with id", results[1]);
            Assert.StartsWith("Success - User '" + three + "' created with id", results[2]);
            Assert.Equal("Error - 'Email Address' is required when adding a user", results[3]);
            // Options are name=value pairs joined by '|'; an unknown name such as notify fails the
            // row instead of being ignored.
            Assert.StartsWith("Error - 'Option' notify is not a valid option.", results[4]);
            Assert.StartsWith("Error - Command 'addusers' is not valid.", results[5]);
            Assert.StartsWith("Error - No connection exists for Source Domain 'nowhere.sylatra.example'.", results[6]);
            // Indexes 7 and 8 are the two update rows; their effects are checked through the SDK
            // below.
            Assert.StartsWith("Success - User ", results[7]);
            Assert.StartsWith("Success - User ", results[8]);
            // The first delete finds user three by display name, so the second delete, by email,
            // finds nothing and index 10 reports it as not found.
            Assert.StartsWith("Success - User 'UC Three " + _tag + "'", results[9]);
            Assert.Equal("Error - User '" + three + "' could not be found.", results[10]);
            Assert.Contains("You cannot run commands from the 'Output' worksheet.", refused);

            using (MelletraClient a = ModuleDriver.Sdk(A))
            {
                List<User> users = a.Users.GetUsersAsync(None).Result;
                User userOne = users.Single(u => u.EmailAddress == one), userTwo = users.Single(u => u.EmailAddress == two);
                // The role was entered in lower case ('editor') and is read back capitalised, so
                // the expected value is 'Editor'.
                Assert.Equal(new[] { "UC One " + _tag, "Editor", "Analyst", "555-0199", "4242" }, new[] { userOne.DisplayName, userOne.Role, userOne.Title, userOne.PhoneNumber, userOne.EmployeeNumber });
                Assert.Equal(new[] { "UC Two Renamed " + _tag, "Privileged", "Lead" }, new[] { userTwo.DisplayName, userTwo.Role, userTwo.Title });
                // None of the deleted user, the inactive row's user or the row rejected for its
                // missing email may exist; the last is matched by display name because it has no
                // address.
                Assert.DoesNotContain(users, u => u.EmailAddress == three || u.EmailAddress == skipped || u.DisplayName.StartsWith("UC No Mail " + _tag));
                // Groups by name and by id were added, West Region removed again; the passwords sign in.
                Assert.Equal(new[] { true, false, false }, new long[] { 2001, 2002, 2003 }.Select(g => a.Groups.GetGroupAsync(None, g).Result.UserIds.Contains(userOne.Id)));
                Assert.Contains(userTwo.Id, a.Groups.GetGroupAsync(None, 2003).Result.UserIds);
                // Opening a client with the user's own email and the password from its row proves
                // the password cell was applied; for user two it is the password from the update
                // row.
                Assert.Equal(userOne.Id, ModuleDriver.Sdk(A, one, "Pw1!" + _tag).Users.GetCurrentUserAsync(None).Result.Id);
                Assert.Equal(userTwo.Id, ModuleDriver.Sdk(A, two, "Pw2!" + _tag).Users.GetCurrentUserAsync(None).Result.Id);
            }
        }

        [Fact]
        public void CopyUser_CreatesTheUserOnTheDestinationOnce()
        {
            string email = Email("copy");
            using (MelletraClient a = ModuleDriver.Sdk(A), b = ModuleDriver.Sdk(B))
            {
                // The user exists only on A at first, created through the SDK, so the copy rows
                // have something to find.
                a.Users.CreateUserAsync(None, new UserRequest { DisplayName = "UC Copy " + _tag, Role = "Editor", Detail = new SimpleUserDetail { Email = email, Title = "Analyst" } }, false).Wait();
                // The four rows copy by email, copy again by display name, copy an unknown address
                // and copy to an unknown destination; no callback is needed.
                List<string> results = Execute(null,
                    Row("CopyUserRibbonButton", "TRUE", "copyuser", A, email, B, "", "sendnotification=false"),
                    Row("CopyUserRibbonButton", "TRUE", "copyuser", A, "UC Copy " + _tag, B, "", ""),
                    Row("CopyUserRibbonButton", "TRUE", "copyuser", A, Email("nobody"), B, "", ""),
                    Row("CopyUserRibbonButton", "TRUE", "copyuser", A, email, "nowhere.sylatra.example", "", ""));

                Assert.StartsWith("Success - User '" + email + "' copied to '" + B + "' with id", results[0]);
                // The second row names the same user by display name; B already holds that email
                // from row one, so the copy is refused.
                Assert.Equal("Error - A user with the email address '" + email + "' already exists on '" + B + "'.", results[1]);
                Assert.Equal("Error - User '" + Email("nobody") + "' could not be found.", results[2]);
                Assert.StartsWith("Error - No connection exists for Destination Domain 'nowhere.sylatra.example'.", results[3]);
                // Single fails if zero or two users on B carry the email, which is how the test
                // checks that the user was created only once.
                User copy = b.Users.GetUsersAsync(None).Result.Single(u => u.EmailAddress == email);
                Assert.Equal(new[] { "UC Copy " + _tag, "Editor", "Analyst" }, new[] { copy.DisplayName, copy.Role, copy.Title });
            }
        }

        [Fact]
        public void GroupCommands_CopyCreatesMissingMembers_SyncAddsAndRemovesMembers()
        {
            string email = Email("member");
            // Ids of users already on the instances: 1003 on A matches 1103 on B (see the checks
            // below), and 1102 is a user on B outside the source group.
            const long SamA = 1003, SamB = 1103, RobinB = 1102;
            using (MelletraClient a = ModuleDriver.Sdk(A), b = ModuleDriver.Sdk(B))
            {
                // This user exists only on A, so copying the group must create it on B.
                long member = a.Users.CreateUserAsync(None, new UserRequest { DisplayName = "UC Member " + _tag, Role = "Participant", Detail = new SimpleUserDetail { Email = email } }, false).Result.Id;
                a.Groups.CreateGroupAsync(None, new Group { Name = "UC Source " + _tag, UserIds = new List<long> { member, SamA } }).Wait();
                // The target on B starts with 1102 and 1103; syncing from the source must add the
                // new member, drop 1102 and keep 1103.
                long target = b.Groups.CreateGroupAsync(None, new Group { Name = "UC Target " + _tag, UserIds = new List<long> { RobinB, SamB } }).Result.Id.Value;
                // Rows: copy to a new group name, the same copy again, sync into the target by its
                // numeric id, and sync into a name that does not exist.
                List<string> results = Execute(null,
                    Row("CopyUserGroupRibbonButton", "TRUE", "copyusergroup", A, "UC Source " + _tag, B, "UC Copy " + _tag, "sendnotification=false"),
                    Row("CopyUserGroupRibbonButton", "TRUE", "copyusergroup", A, "UC Source " + _tag, B, "UC Copy " + _tag, ""),
                    Row("SyncUserGroupRibbonButton", "TRUE", "syncusergroup", A, "UC Source " + _tag, B, target.ToString(), "sendnotification=false"),
                    Row("SyncUserGroupRibbonButton", "TRUE", "syncusergroup", A, "UC Source " + _tag, B, "UC Missing " + _tag, ""));

                Assert.StartsWith("Success - Group 'UC Copy " + _tag + "' (", results[0]);
                // Both source members count as added to the new group: the user created on B and
                // 1103, the B id for 1003; the new group had nobody to remove.
                Assert.EndsWith("2 member(s) added, 0 removed.", results[0]);
                Assert.Equal("Error - Group 'UC Copy " + _tag + "' already exists on '" + B + "'.", results[1]);
                // Worked example: target {1102, 1103} against source members {new user, 1003 →
                // 1103} gives one addition (the new user's B id) and one removal (1102).
                Assert.Equal("Success - Group 'UC Target " + _tag + "' (" + target + ") on '" + B + "': 1 member(s) added, 1 removed.", results[2]);
                Assert.Equal("Error - Group 'UC Missing " + _tag + "' could not be found.", results[3]);

                // The copy created the member on B with the same email; Single shows the later
                // sync reused it instead of making another.
                long memberB = b.Users.GetUsersAsync(None).Result.Single(u => u.EmailAddress == email).Id;
                Group copy = b.Groups.GetAllGroupsAsync(None).Result.Single(g => g.Name == "UC Copy " + _tag);
                // OrderBy(id => id != SamB) sorts false before true, putting 1103 first and the
                // new member second, so the check does not depend on the order the server returns.
                Assert.Equal(new[] { SamB, memberB }, b.Groups.GetGroupAsync(None, copy.Id.Value).Result.UserIds.OrderBy(id => id != SamB));
                Assert.Equal(new[] { SamB, memberB }, b.Groups.GetGroupAsync(None, target).Result.UserIds.OrderBy(id => id != SamB));
                // Robin left the group, not the instance.
                Assert.Contains(b.Users.GetUsersAsync(None).Result, u => u.Id == RobinB);
            }
        }

        private string Email(string who) => "uc." + who + "." + _tag + "@sylatra.example";

        /// <summary>
        /// The first item names the ribbon button that inserts the row; the rest are cell values
        /// written from column 1 on. A row may hold fewer cells than the template, leaving the
        /// template's other cells as inserted.
        /// </summary>
        private static Tuple<string, string[]> Row(string button, params string[] cells) => Tuple.Create(button, cells);

        /// <summary>
        /// Saves connections to both instances, inserts each row with its ribbon button and overwrites the
        /// inserted template with the row's cells, clicks EXECUTE, presses Start and then Close on the
        /// progress dialog, runs after (if any) and returns the Result column of Sheet1Output.
        /// </summary>
        private static List<string> Execute(Action<ModuleDriver> after, params Tuple<string, string[]>[] rows)
        {
            using (var driver = new ModuleDriver())
            {
                // Connections to both domains are saved on every call, before any row is inserted.
                ModuleDriver.SaveConnection(A);
                ModuleDriver.SaveConnection(B);
                foreach (var row in rows)
                {
                    // Waiting on the click ensures the template row exists before its cells are
                    // overwritten.
                    driver.Click(row.Item1).Wait();
                    driver.Do(() =>
                    {
                        Excel.Worksheet sheet = driver.Sheet();
                        // The row count is used as the 1-based sheet row index of the newest row,
                        // so the cells land on the row the button just added.
                        int inserted = ModuleDriver.Rows(sheet).Count;
                        for (int c = 0; c < row.Item2.Length; c++)
                            ((Excel.Range)sheet.Cells[inserted, c + 1]).Value = row.Item2[c];
                    });
                }
                driver.RunProgress("ExecuteCommandsRibbonButton");
                // Skip(1) drops the header row and r[0] is the first column, Result, giving one
                // string per executed row.
                List<string> results = driver.Do(() => ModuleDriver.Rows(driver.Sheet("Sheet1Output")).Skip(1).Select(r => r[0]).ToList());
                // The callback runs before the driver is disposed, so it can still click ribbon
                // buttons on the same workbook.
                after?.Invoke(driver);
                return results;
            }
        }
    }
}
