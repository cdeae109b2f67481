/*
 * Exports users to the "Users" sheet and pushes edits made on that sheet back to the server.
 * FetchData writes one row per non-system user in eight columns, ordered id, name, title, profile,
 * email, phone, employee number and updated time. PushModifications reads the same columns back. A
 * row with an empty id cell creates a user, and a row with a known id updates that user. Each
 * outcome is marked by cell colour: a required field that is missing, or an email already in use,
 * turns that cell red. A successful create or update turns the id cell green. The counts of
 * created, updated and failed rows are reported at the end.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Melletra.DotNetCore.Connections.Client;
using SellaLor.Model.User;
using SylaTra.Utilities;
using Excel = Microsoft.Office.Interop.Excel;

namespace SylaTra.Domain.Exporters
{
    public sealed class UserExporter : BaseExporter
    {
        public UserExporter(DataExporter exporter, string instance, MelletraDataCache cache, CancellationTokenSource token)
            : base(exporter, instance, cache, token)
        {
            SheetName = "Users";
            Header = new List<string>(13)
            {
                "User Id",
                "Name",
                "Title",
                "Security Profile",
                "Email",
                "Phone Number",
                "Employee Number",
                "User Updated Date/Time",
            };

            ProgressBarMessage = $"Getting Users from '{instance}'...";
        }

        /// <summary>
        /// This constructor passes null for the exporter, instance, cache and token, so none of the
        /// members that use them can run on an instance built this way.
        /// </summary>
        public UserExporter() : base(null, null, null, null)
        {
        }

        public override async System.Threading.Tasks.Task FetchData()
        {
            // When authentication fails, the method returns without opening a data block and
            // writes nothing.
            var authenticated = await this.Cache.EnsureAuthenticated();
            if (authenticated)
            {
                var users = await this.Cache.GetUsers();
                // The progress maximum counts every user, including system users. The bar is
                // advanced for them as well, so it still reaches its maximum even though those
                // users get no row.
                this.Exporter.UpdateProgressBarMax(users.Count);
                this.BeginAddData();
                foreach (var user in users)
                {
                    if (this.CancellationTokenSource.IsCancellationRequested)
                    {
                        return;
                    }
                   
                    this.Exporter.IncrementProgressBar();

                    // System users are left out of the sheet, so the sheet only ever lists
                    // non-system users for a push to act on.
                    if (!user.SystemUser)
                    {
                        this.AddField(user.Id, false);
                        this.AddField(user.DisplayName, true);
                        this.AddField(user.Title, true);
                        this.AddField(user.Role, false);
                        this.AddField(user.EmailAddress, true);
                        this.AddField(user.PhoneNumber, true);
                        this.AddField(user.EmployeeNumber, true);
                        this.AddField(user.UserUpdatedDateTimeLocal, false);
                        this.WriteRow();
                    }
                }

                this.EndAddData();
            }
        }

        /// <summary>
        /// Runs synchronously, blocking on the cache and the client with Result and GetResult. Rows
        /// are read from the used range starting at row 2, so row 1 is treated as the header. Each
        /// create or update talks to the server right away, one row at a time.
        /// </summary>
        public override void PushModifications(Excel._Application application, Excel.Worksheet worksheet)
        {
            var users = this.Cache.GetUsers().Result;
            // With no users cached there is nothing to compare against, so no row is processed and
            // no completion message is set.
            if (users == null || users.Count == 0)
            {
                return;
            }

            // Indexing the users by id lets the update path find a user in one lookup.
            // Dictionary.Add throws if two cached users share an id.
            var userDict = new Dictionary<long, User>();
            foreach (var user in users)
            {
                userDict.Add(user.Id, user);
            }

            var client = this.Cache.GetClient().Result;

            var data = worksheet.UsedRange;

            var createdCount = 0;
            var updatedCount = 0;
            var errorCount = 0;
            for (var rCnt = 2; rCnt <= data.Rows.Count; rCnt++)
            {
                var row = (data.Rows[rCnt]) as Excel.Range;
                // The id cell is kept as its raw value and not converted to a string, so an empty
                // cell stays null and selects the create path. Empty text cells also come back as
                // null through RangeToStringSafe.
                var idKey = ((Excel.Range)row.Cells[1]).Value;
                var name = RangeToStringSafe((Excel.Range)row.Cells[2]);
                var title = RangeToStringSafe((Excel.Range)row.Cells[3]);
                var profile = RangeToStringSafe((Excel.Range)row.Cells[4]);
                var email = RangeToStringSafe((Excel.Range)row.Cells[5]);
                var phone = RangeToStringSafe((Excel.Range)row.Cells[6]);
                var employeeNumber = RangeToStringSafe((Excel.Range)row.Cells[7]);

                // A row without an id is a new user. Validation failures, a badly formed employee
                // number and HTTP errors are counted as errors, and the loop goes on. Any other
                // exception leaves PushModifications.
                if (idKey == null)
                {
                    try
                    {
                        this.CreateUser(client, name, title, profile, email, phone, employeeNumber, userDict, row).GetAwaiter().GetResult();
                        createdCount++;
                    }
                    catch (Exception e) when (e is ArgumentException || e is FormatException || e is System.Net.Http.HttpRequestException)
                    {
                        errorCount++;
                    }
                }
                else
                {
                    // An id that does not parse as a long, or is not a user in the cache, counts
                    // as an error and the push goes on with the next row.
                    long id;
                    User user;
                    if (!long.TryParse(idKey.ToString(), out id) || !userDict.TryGetValue(id, out user))
                    {
                        errorCount++;
                        continue;
                    }
                    // An unchanged row is skipped without a server call and is not counted.
                    // string.Equals is ordinal and case-sensitive, and null equals null, so an
                    // empty cell matches a user whose field is null but not one whose field is "".
                    // Changing only the case of a value still counts as a change.
                    if (user.DisplayName.Equals(name) && string.Equals(user.Title, title) && string.Equals(user.Role, profile)
                        && string.Equals(user.EmailAddress, email) && string.Equals(user.PhoneNumber, phone) &&
                        string.Equals(user.EmployeeNumber, employeeNumber))
                    {
                        continue;
                    }

                    try
                    {
                        this.UpdateUser(client, name, title, profile, email, phone, employeeNumber, user, row).GetAwaiter().GetResult();
                        updatedCount++;
                    }
                    catch (Exception e) when (e is ArgumentException || e is System.Net.Http.HttpRequestException)
                    {
                        errorCount++;
                    }
                }

                // Each row's COM wrapper is released once its row has been handled. A row left
                // through the continue statements above skips this release.
                if (Marshal.IsComObject(row)) Marshal.ReleaseComObject(row);
            }
            // Example: 2 rows created, 3 updated and 1 rejected gives "2 user(s) created, 3
            // user(s) updated with 1 errors."
            this.Exporter.SetCompleteMessage($"{createdCount} user(s) created, {updatedCount} user(s) updated with {errorCount} errors.");
        }

        /// <summary>
        /// Returns null for both a missing range and an empty cell. Callers treat null as "no
        /// value", which is what the required-field checks test for.
        /// </summary>
        private string RangeToStringSafe(Excel.Range range)
        {
            if (range == null || range.Value == null)
            {
                return null;
            }

            return range.Value.ToString();
        }

        /// <summary>
        /// Name, profile and email are required and are checked in that order. The first one
        /// missing turns its cell red and throws ArgumentException before the cached user object is
        /// touched. Title, phone and employee number may be null and are written as they are. The
        /// cached User is changed in place before the server call, so a failed call leaves the
        /// cache holding the edited values.
        /// </summary>
        private async System.Threading.Tasks.Task UpdateUser(MitaLorClient client, string name, string title, string profile, string email, string phone, string employeeNumber, User user, Excel.Range row)
        {
            if (name == null)
            {
                ((Excel.Range)row.Cells[2]).Interior.Color = System.Drawing.Color.Red;
                ((Excel.Range)row.Cells[2]).Borders.Color = System.Drawing.Color.LightGray;
                throw new System.ArgumentException("Name cannot be empty");
            }
            if (profile == null)
            {
                ((Excel.Range)row.Cells[4]).Interior.Color = System.Drawing.Color.Red;
                ((Excel.Range)row.Cells[4]).Borders.Color = System.Drawing.Color.LightGray;
                throw new System.ArgumentException("Profile cannot be empty");
            }
            if (email == null)
            {
                ((Excel.Range)row.Cells[5]).Interior.Color = System.Drawing.Color.Red;
                ((Excel.Range)row.Cells[5]).Borders.Color = System.Drawing.Color.LightGray;
                throw new System.ArgumentException("Email cannot be empty");
            }

            user.DisplayName = name;
            user.Role = profile;
            user.EmailAddress = email;
            user.Title = title;
            user.PhoneNumber = phone;
            user.EmployeeNumber = employeeNumber;

            // Borders are set back to light gray and the id cell turned green only after
            // UpdateUserAsync returns. A call that throws leaves the row's formatting unchanged.
            this.Exporter.UpdateProgressBar($"Updating user {email}...");
            await client.UpdateUserAsync(user);

            ((Excel.Range)row.Cells[2]).Borders.Color = System.Drawing.Color.LightGray;
            ((Excel.Range)row.Cells[4]).Borders.Color = System.Drawing.Color.LightGray;
            ((Excel.Range)row.Cells[5]).Borders.Color = System.Drawing.Color.LightGray;
            ((Excel.Range)row.Cells[1]).Interior.Color = System.Drawing.Color.Green;
            ((Excel.Range)row.Cells[1]).Borders.Color = System.Drawing.Color.LightGray;
        }

        private async System.Threading.Tasks.Task CreateUser(MitaLorClient client, string name, string title, string profile, string email, string phone, string employeeNumber, Dictionary<long, User> users, Excel.Range row)
        {
            if (name == null)
            {
                ((Excel.Range)row.Cells[2]).Interior.Color = System.Drawing.Color.Red;
                ((Excel.Range)row.Cells[2]).Borders.Color = System.Drawing.Color.LightGray;
                throw new System.ArgumentException("Name cannot be empty");
            }
            if (profile == null)
            {
                ((Excel.Range)row.Cells[4]).Interior.Color = System.Drawing.Color.Red;
                ((Excel.Range)row.Cells[4]).Borders.Color = System.Drawing.Color.LightGray;
                throw new System.ArgumentException("Profile cannot be empty");
            }
            if (email == null)
            {
                ((Excel.Range)row.Cells[5]).Interior.Color = System.Drawing.Color.Red;
                ((Excel.Range)row.Cells[5]).Borders.Color = System.Drawing.Color.LightGray;
                throw new System.ArgumentException("Email cannot be empty");
            }
            if (users.Values.Any(existingUser => string.Equals(existingUser.EmailAddress?.ToLowerInvariant(), email.ToLowerInvariant())))
            {
                ((Excel.Range)row.Cells[5]).Interior.Color = System.Drawing.Color.Red;
                ((Excel.Range)row.Cells[5]).Borders.Color = System.Drawing.Color.LightGray;
                throw new System.ArgumentException("Email already exists");
            }

            // Employee number must parse as a long; any other text throws FormatException, which
            // the caller counts as an error.
            var userReq = new UserRequest() { DisplayName = name, Role = profile, Detail = new SimpleUserDetail() { Email = email, EmployeeNumber = employeeNumber == null ? (long?)null : long.Parse(employeeNumber), Title = title, PhoneNumber = phone } };

            // On success, the id returned by the server is written into column 1 and the local
            // time into column 8. A later push then sees this row as having an id and takes the
            // update path instead of creating the user again.
            this.Exporter.UpdateProgressBar($"Creating user {email}...");
            var u = await client.CreateUserAsync(userReq, true);

            ((Excel.Range)row.Cells[2]).Borders.Color = System.Drawing.Color.LightGray;
            ((Excel.Range)row.Cells[4]).Borders.Color = System.Drawing.Color.LightGray;
            ((Excel.Range)row.Cells[5]).Borders.Color = System.Drawing.Color.LightGray;
            ((Excel.Range)row.Cells[1]).Value = u.Id.ToString();
            ((Excel.Range)row.Cells[8]).Value = DateTime.Now.ToString();
            ((Excel.Range)row.Cells[1]).Interior.Color = System.Drawing.Color.Green;
            ((Excel.Range)row.Cells[1]).Borders.Color = System.Drawing.Color.LightGray;
        }
    }
}
