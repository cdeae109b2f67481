/*
 * Executes spreadsheet command rows against one or more server domains. Initialize parses the
 * active rows on the UI thread. Process starts a background thread running ExecuteCommands, which
 * sends each row in order through ExecuteAsync and RunAsync and stores a result text on the row.
 * ProcessIsComplete reports the tally and raises CommandsComplete with those rows. Caches in
 * _caches are held per domain for one run and dropped after a command changes that domain, so
 * later rows read it afresh. Lookups by id or name go through Find, whose
 * InvalidOperationException becomes the row's "Error - " result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SylaTra.Controls;
using SylaTra.Domain;
using SylaTra.Logging;
using SellaLor.Model.Data;
using SellaLor.Model.Group;
using SellaLor.Model.Resource;
using SellaLor.Model.User;
using Melletra.DotNetCore.Connections.Client;
using Newtonsoft.Json;

namespace SylaTra.Utilities
{
    /// <summary>
    /// Runs the command rows below the header of the active sheet on a background thread and
    /// hands every active row back, with its Result, through CommandsComplete.
    /// </summary>
    public class CommandExecuter : ProgressDlgController
    {
        /// <summary>
        /// results holds the same ContentCommand objects that were parsed, now carrying Result and
        /// Timestamp. No copies are made.
        /// </summary>
        public delegate void CommandsCompleteEventHandler(object sender, EventArgs e, List<ContentCommand> results);

        /// <summary>
        /// Null while no handler is attached, which is why ProcessIsComplete checks it before
        /// raising.
        /// </summary>
        private CommandsCompleteEventHandler _onCommandsComplete;
        /// <summary>
        /// Active rows in sheet order. This order is the execution order, so a row may depend on
        /// what an earlier row created.
        /// </summary>
        private List<ContentCommand> _commands;
        /// <summary>
        /// Rows in the order they were reached. It is filled on the background thread and read by
        /// ProcessIsComplete once processing completes.
        /// </summary>
        private List<ContentCommand> _results;
        /// <summary>
        /// Keyed by domain with case ignored, and rebuilt at the start of every run, so no
        /// signed-in cache outlives a run.
        /// </summary>
        private Dictionary<string, MelletraDataCache> _caches;
        /// <summary>
        /// Replaced for each row. The card shim appends messages here, and ShimResult joins them
        /// into that row's result.
        /// </summary>
        private List<string> _log;
        /// <summary>
        /// Kept so the background thread can check IsDisposed before completing.
        /// </summary>
        private ProgressDlg _dialog;

        #region Events

        /// <summary>
        /// Raised on the dialog's thread once every row has run, or the run was cancelled.
        /// </summary>
        public event CommandsCompleteEventHandler CommandsComplete
        {
            add { this._onCommandsComplete += value; }
            remove { this._onCommandsComplete -= value; }
        }

        #endregion

        /// <summary>
        /// Each call gives a fresh instance, so commands, results and caches never carry over from
        /// one run to the next.
        /// </summary>
        public static CommandExecuter GetInstance()
        {
            return new CommandExecuter();
        }

        /// <summary>
        /// Reads every row from the parser's current row to the end of the used range here, on the
        /// UI thread, because the completion handler parses the active sheet again with the same
        /// parser. Blank rows and the header rows of other blocks parse as inactive and are left out.
        /// </summary>
        public void Initialize(ProgressDlg dialog, ExcelParser parser)
        {
            // The base Initialize runs first so the dialog is wired before the initial message is
            // updated below.
            this.Initialize(dialog);
            this._dialog = dialog;
            this._commands = new List<ContentCommand>();
            while (parser.HasNextRow())
            {
                // Parse may return null for a row it cannot read. Such rows and inactive ones are
                // skipped and are absent from the results.
                ContentCommand command = ContentCommand.Parse(parser.NextRow());
                if (command != null && command.Active)
                {
                    this._commands.Add(command);
                }
            }

            // The count shown equals the number of rows that will run and of rows handed back in
            // the results.
            dialog.UpdateInitialMessage(string.Format("Are you sure you want to execute {0} Melletra command(s)?", this._commands.Count));
        }

        public override string InitialProcessingMessage
        {
            get { return "Connecting to Melletra..."; }
        }

        public override void Process()
        {
            // A dedicated thread lets ExecuteCommands block on each async call without freezing
            // the dialog.
            var executeThread = new Thread(new ThreadStart(ExecuteCommands));
            executeThread.Start();
        }

        protected override void ProcessIsComplete()
        {
            // Success is judged by the "Success" prefix alone. Cancelled, errored and unrun rows
            // count as failed. E.g. 5 rows with 3 "Success - …", 1 "Error - …" and 1 "Cancelled"
            // give "5 command(s): 3 succeeded, 2 failed".
            int succeeded = this._results.Count(r => r.Result != null && r.Result.StartsWith("Success"));
            this.SetCompleteMessage(string.Format("Finished executing {0} command(s): {1} succeeded, {2} failed", this._results.Count, succeeded, this._results.Count - succeeded));
            if (this._onCommandsComplete != null)
            {
                // Handlers receive the same list, so edits they make to the rows are edits to the
                // results.
                this._onCommandsComplete(this, EventArgs.Empty, this._results);
            }
        }

        /// <summary>
        /// Rows already run have changed the server, so completion is raised even after an
        /// unexpected error or a cancel, as long as the dialog is still open; rows not reached
        /// after a cancel read "Cancelled".
        /// </summary>
        private void ExecuteCommands()
        {
            // Capacity only. The list grows as rows are reached, so rows never reached after an
            // outer error are not in it.
            this._results = new List<ContentCommand>(this._commands.Count);
            // Case is ignored so "Sales" and "sales" share one sign-in and one cache.
            this._caches = new Dictionary<string, MelletraDataCache>(StringComparer.OrdinalIgnoreCase);
            try
            {
                this.ResetProgressBar();
                this.UpdateProgressTitle("Executing Melletra Commands");
                this.UpdateProgressBarMax(this._commands.Count);
                foreach (ContentCommand command in this._commands)
                {
                    // The row is added before the cancel check, so cancelled rows still come back
                    // with a "Cancelled" result.
                    this._results.Add(command);
                    if (this.CancellationTokenSource.IsCancellationRequested)
                    {
                        command.Result = "Cancelled";
                        continue;
                    }

                    // _results.Count is the 1-based number of the current row, since the row was
                    // just added.
                    this.UpdateProgressBar(string.Format("Row {0} of {1}: {2}...", this._results.Count, this._commands.Count, command.Command));
                    // A new log per row keeps messages from an earlier card copy out of this row's
                    // result.
                    this._log = new List<string>();
                    try
                    {
                        // When IsValid returns false nothing runs, and Result is left as IsValid
                        // left it. The row still gets a timestamp.
                        if (command.IsValid())
                        {
                            // GetResult blocks this background thread until the row finishes and
                            // rethrows the task's own exception, not an AggregateException, to the
                            // catches below.
                            command.Result = this.ExecuteAsync(command).GetAwaiter().GetResult();
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        command.Result = "Cancelled";
                    }
                    catch (Exception ex)
                    {
                        // The inner exception's message is preferred when there is one, e.g. a
                        // request error wrapping the server's reply.
                        command.Result = "Error - " + (ex.InnerException ?? ex).Message;
                    }

                    // Every reached row is stamped, whether it succeeded, failed, was skipped or
                    // was cancelled.
                    command.Timestamp = DateTime.Now;
                    // After a cancel the bar stops moving, so it shows how far the run got.
                    if (!this.CancellationTokenSource.IsCancellationRequested)
                    {
                        this.IncrementProgressBar();
                    }
                }
            }
            catch (Exception ex)
            {
                // An error outside the per-row catch marks only rows already reached that still
                // have no result. Rows never reached are not in _results.
                this._results.Where(r => r.Result == null).ToList().ForEach(r => r.Result = "Error - " + ex.Message);
            }

            // A dialog closed by Cancel can take no more calls, and the results must not be
            // written from this thread; an exception here must not end the add-in.
            try
            {
                if (!this._dialog.IsDisposed)
                {
                    // Raises completion, which ends in ProcessIsComplete and the CommandsComplete
                    // event on the dialog's thread.
                    this.CompleteProcessing();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// A command that succeeded is logged through the source domain's client.
        /// </summary>
        private async Task<string> ExecuteAsync(ContentCommand cmd)
        {
            // The option columns carry their own checks, which IsValid does not read.
            string optionsError = new[] { cmd.AddPageOptions?.ErrorMessage, cmd.AddDeletePubGroupOptions?.ErrorMessage, cmd.AddCreatePolicyOptions?.ErrorMessage }.FirstOrDefault(m => !string.IsNullOrEmpty(m));
            // The first non-empty option error wins, checked in this order: page, publication
            // group, then policy options. The row then fails before any sign-in.
            if (optionsError != null)
            {
                return optionsError;
            }

            // Signs in to the source domain, or reuses its cache. A failed sign-in throws and
            // becomes the row's error.
            MelletraDataCache cache = await this.GetCache(cmd.SourceDomain);
            MitaLorClient client = await cache.GetClient();
            string result = await this.RunAsync(cmd, cache, client);
            // Only successful rows are logged, through the source domain's client even when the
            // command changed another domain.
            if (result.StartsWith("Success"))
            {
                // A failure to log leaves the result as it is.
                await LoggingUtility.LogCommand(client, cmd).ContinueWith(t => { });
            }

            return result;
        }

        private async Task<string> RunAsync(ContentCommand cmd, MelletraDataCache cache, MitaLorClient client)
        {
            CancellationToken token = this.CancellationTokenSource.Token;
            // Both flags are read once here and passed to the lookups and creates below.
            bool allowDuplicate = cmd.Options.Contains(ContentCommand.AllowDuplicateCommand);
            bool sendNotification = cmd.Options.Contains(ContentCommand.SendNotificationCommand);
            // Lower-cased so each comparison below can match against index 1 of the command's
            // constant.
            string command = cmd.Command.ToLower();

            // Card and page copy or sync all need a second domain and a ReplicateCardShim. All of
            // them are handled in this branch.
            if (command == ContentCommand.CopyCardCommand[1] || command == ContentCommand.SyncCardCommand[1] || command == ContentCommand.CopyPageCommand[1] || command == ContentCommand.SyncPageCommand[1])
            {
                // The destination is signed in before anything is read, so a bad destination fails
                // the row first.
                MelletraDataCache destCache = await this.GetCache(cmd.DestinationDomain);
                MitaLorClient destClient = await destCache.GetClient();
                // The shim gets both clients, the run's token, this row's log for its messages and
                // the dialog's progress updater.
                var shim = new ReplicateCardShim(client, destClient, token, this._log.Add, this.UpdateProgressBar);
                // Cards copied or synced change the destination, so later rows read it afresh.
                this._caches.Remove(cmd.DestinationDomain);
                if (command == ContentCommand.CopyCardCommand[1])
                {
                    // The source card may be named by id or by title. The target page is looked up
                    // on the destination, not the source.
                    CardSummary card = Find(await cache.GetCards(), cmd.SourceInfo, c => c.CardId, c => c.CardTitle, "Card");
                    PageSummary page = Find(await destCache.GetPages(), cmd.DestinationInfo, p => p.PageId, p => p.PageTitle, "Page");
                    // The data set id from the card options wins. Without one, the destination
                    // data set with the same name as the card's is used.
                    var dataSets = await this.GetDataSetIds(client, destCache, card.CardId.ToString(), cmd.AddCardOptions?.DataSetId, allowDuplicate);
                    var response = await shim.ReplicateCard(card.CardId.ToString(), dataSets.Item1, dataSets.Item2, page.PageId);
                    // The new card's id comes from the shim's response. A null response means the
                    // copy failed and its reasons are in the log.
                    return this.ShimResult(response != null, string.Format(response != null ? "Card '{0}' copied to page '{1}' as card {2}." : "Card '{0}' was not copied to page '{1}'.", card.CardTitle, page.PageTitle, response?.Id));
                }

                if (command == ContentCommand.SyncCardCommand[1])
                {
                    // Here SourceInfo and DestinationInfo are used directly as card ids. They are
                    // not looked up by title.
                    var dataSets = await this.GetDataSetIds(client, destCache, cmd.SourceInfo, cmd.AddCardOptions?.DataSetId, allowDuplicate);
                    var response = await shim.SyncCard(cmd.SourceInfo, cmd.DestinationInfo, dataSets.Item1, dataSets.Item2);
                    return this.ShimResult(response != null, string.Format(response != null ? "Card {0} synchronized to card {1}." : "Card {0} was not synchronized to card {1}.", cmd.SourceInfo, cmd.DestinationInfo));
                }

                // A source page with no cards gives an empty list. A copy then reports "0 of 0"
                // and counts as success, since 0 equals 0.
                PageSummary sourcePage = Find(await cache.GetPages(), cmd.SourceInfo, p => p.PageId, p => p.PageTitle, "Page");
                List<CardSummary> sourceCards = (await cache.GetCardsOnPage()).TryGetValue(sourcePage.PageId, out List<CardSummary> onPage) ? onPage : new List<CardSummary>(0);
                // With required false a missing page gives null instead of throwing. Several
                // destination pages with the title still throw, because allowDuplicate is passed
                // as false.
                PageSummary destPage = Find(await destCache.GetPages(), cmd.DestinationInfo, p => p.PageId, p => p.PageTitle, "Page", true, false);
                int done = 0;
                if (command == ContentCommand.CopyPageCommand[1])
                {
                    // An existing destination page takes the cards with addtoexistingpage, or gets a
                    // same-titled duplicate with allowduplicate; a new title creates the page.
                    long destPageId;
                    // E.g. with destination "Sales" existing: addtoexistingpage reuses it,
                    // allowduplicate creates a second "Sales", and neither flag gives the error
                    // below. If "Sales" does not exist, it is created.
                    if (destPage != null && cmd.Options.Contains(ContentCommand.AddToExistingPageCommand))
                    {
                        destPageId = destPage.PageId;
                    }
                    else if (destPage == null || allowDuplicate)
                    {
                        // A number that matches no destination page is taken as a missing page id
                        // rather than as the title of a new page.
                        if (destPage == null && long.TryParse(cmd.DestinationInfo, out long _))
                        {
                            return string.Format("Error - Page '{0}' could not be found on '{1}'.", cmd.DestinationInfo, cmd.DestinationDomain);
                        }

                        // A duplicate reuses the existing page's title. A null parent is passed,
                        // so the created page has no parent.
                        destPageId = GetPageId(await destClient.CreatePageAsync(destPage?.PageTitle ?? cmd.DestinationInfo, null, token));
                    }
                    else
                    {
                        return string.Format("Error - Page '{0}' already exists on '{1}'. Set 'addtoexistingpage=true' or 'allowduplicate=true' in 'Options'.", cmd.DestinationInfo, cmd.DestinationDomain);
                    }

                    // A card that fails a lookup is logged and skipped, and the next card is
                    // tried. Any other exception ends the whole row.
                    foreach (CardSummary card in sourceCards)
                    {
                        try
                        {
                            var dataSets = await this.GetDataSetIds(client, destCache, card.CardId.ToString(), null, allowDuplicate);
                            done += await shim.ReplicateCard(card.CardId.ToString(), dataSets.Item1, dataSets.Item2, destPageId) != null ? 1 : 0;
                        }
                        catch (InvalidOperationException ex)
                        {
                            this._log.Add(string.Format("ERROR - Card '{0}': {1}", card.CardTitle, ex.Message));
                        }
                    }

                    // Only a full copy is a success. E.g. 4 of 5 cards yields a result made of the
                    // log text and "4 of 5 card(s) copied…", with no "Success" prefix.
                    return this.ShimResult(done == sourceCards.Count, string.Format("{0} of {1} card(s) copied to page {2}.", done, sourceCards.Count, destPageId));
                }

                // syncpage: cards are paired by title with the cards on the destination page.
                if (destPage == null)
                {
                    // Syncing needs an existing destination page. Unlike a copy, it never creates
                    // one.
                    return string.Format("Error - Page '{0}' could not be found on '{1}'.", cmd.DestinationInfo, cmd.DestinationDomain);
                }

                // A destination page with no cards gives an empty list, so every source card then
                // fails its lookup and is logged.
                List<CardSummary> destCards = (await destCache.GetCardsOnPage()).TryGetValue(destPage.PageId, out List<CardSummary> onDestPage) ? onDestPage : new List<CardSummary>(0);
                foreach (CardSummary card in sourceCards)
                {
                    try
                    {
                        // The id selector returns null, so cards are paired by title only,
                        // ignoring case. With allowduplicate the first of several same-titled
                        // cards is used.
                        CardSummary destCard = Find(destCards, card.CardTitle, c => null, c => c.CardTitle, "Card on the destination page", allowDuplicate);
                        var dataSets = await this.GetDataSetIds(client, destCache, card.CardId.ToString(), null, allowDuplicate);
                        done += await shim.SyncCard(card.CardId.ToString(), destCard.CardId.ToString(), dataSets.Item1, dataSets.Item2) != null ? 1 : 0;
                    }
                    catch (InvalidOperationException ex)
                    {
                        this._log.Add(string.Format("ERROR - Card '{0}': {1}", card.CardTitle, ex.Message));
                    }
                }

                // As with copying, success needs every source card synced. E.g. 2 of 3 leaves the
                // row without a "Success" prefix.
                return this.ShimResult(done == sourceCards.Count, string.Format("{0} of {1} card(s) synchronized to page '{2}'.", done, sourceCards.Count, destPage.PageTitle));
            }

            // SourceInfo is the card id and DestinationInfo the new data set id. A null
            // destination cache makes GetDataSetIds skip the name lookup and return the given id
            // unchanged.
            if (command == ContentCommand.ChangeDatasetCommand[1])
            {
                string currentDataSetId = (await this.GetDataSetIds(client, null, cmd.SourceInfo, cmd.DestinationInfo, false)).Item1;
                // The same client is used on both sides, so the card is synced onto itself with
                // the data set swapped.
                var response = await new ReplicateCardShim(client, client, token, this._log.Add, this.UpdateProgressBar).SyncCard(cmd.SourceInfo, cmd.SourceInfo, currentDataSetId, cmd.DestinationInfo);
                return this.ShimResult(response != null, string.Format(response != null ? "Card {0} now uses data set {1}." : "Card {0} was not moved to data set {1}.", cmd.SourceInfo, cmd.DestinationInfo));
            }

            // An empty destination promotes the page. Otherwise it is demoted under the
            // destination page, which is looked up on the same domain.
            if (command == ContentCommand.ChangeParentPageCommand[1])
            {
                List<PageSummary> pages = await cache.GetPages();
                PageSummary page = Find(pages, cmd.SourceInfo, p => p.PageId, p => p.PageTitle, "Page");
                if (string.IsNullOrEmpty(cmd.DestinationInfo))
                {
                    await client.PromotePageAsync(page.PageId, token);
                }
                else
                {
                    await client.DemotePageAsync(page.PageId, Find(pages, cmd.DestinationInfo, p => p.PageId, p => p.PageTitle, "Page").PageId, token);
                }

                // The page tree changed, so the source cache is dropped and the next row reads
                // pages afresh.
                this._caches.Remove(cmd.SourceDomain);
                return string.Format("Success - Page '{0}' moved {1}.", page.PageTitle, string.IsNullOrEmpty(cmd.DestinationInfo) ? "to the top level" : "under '" + cmd.DestinationInfo + "'");
            }

            if (command == ContentCommand.CreatePageCommand[1])
            {
                List<PageSummary> pages = await cache.GetPages();
                // Titles are compared ignoring case, so "sales" blocks creating "Sales" unless
                // allowduplicate is set.
                if (!allowDuplicate && pages.Any(p => string.Equals(p.PageTitle, cmd.SourceInfo, StringComparison.OrdinalIgnoreCase)))
                {
                    return string.Format("Error - Page '{0}' already exists. Set 'allowduplicate=true' in 'Options' to create it anyway.", cmd.SourceInfo);
                }

                // An empty destination creates a top-level page. Otherwise the parent must resolve
                // by id or title, or Find throws before anything is created.
                long? parentId = string.IsNullOrEmpty(cmd.DestinationInfo) ? (long?)null : Find(pages, cmd.DestinationInfo, p => p.PageId, p => p.PageTitle, "Page").PageId;
                long pageId = GetPageId(await client.CreatePageAsync(cmd.SourceInfo, parentId, token));
                this._caches.Remove(cmd.SourceDomain);
                return string.Format("Success - Page '{0}' created with id {1}.", cmd.SourceInfo, pageId);
            }

            if (command == ContentCommand.DeleteDataSetCommand[1])
            {
                // MitaLorClient has no delete wrapper, so the SDK's manager is called directly.
                await client.DataSets.DeleteAsync(token, cmd.SourceInfo);
                this._caches.Remove(cmd.SourceDomain);
                return string.Format("Success - Data set {0} deleted.", cmd.SourceInfo);
            }

            // The email check runs against the source domain's cached users before anything is
            // created.
            if (command == ContentCommand.AddUserCommand[1])
            {
                AddUserOptions o = cmd.AddUserOptions;
                // A user already holding this email fails the row without any change.
                if (await cache.GetUserByEmail(o.EmailAddress) != null)
                {
                    return string.Format("Error - A user with the email address '{0}' already exists.", o.EmailAddress);
                }

                // An unknown group fails the row before the user is created.
                List<Group> groups = await cache.GetGroups();
                (o.AddGroupIdOrName ?? "").Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries).ToList().ForEach(g => Find(groups, g.Trim(), x => x.Id, x => x.Name, "Group"));
                // The role comes from the user type cell through GetRole. An employee number that
                // is not a number throws in NewUserRequest before the request is sent.
                User user = await client.CreateUserAsync(NewUserRequest(o.FullName, AddUserOptions.GetRole(o.UserType), o.EmailAddress, o.EmployeeNumber, o.Title, o.PhoneNumber), sendNotification, token);
                // The cache is dropped once the user exists. UpdateUserDetails still uses the
                // cache object passed in, whose group list is unaffected by adding a user.
                this._caches.Remove(cmd.SourceDomain);
                // Groups, password and the sign-on list are applied only after the user exists,
                // since they need its id.
                await this.UpdateUserDetails(cmd, cache, client, user.Id);
                return string.Format("Success - User '{0}' created with id {1}.", o.EmailAddress, user.Id);
            }

            if (command == ContentCommand.UpdateUserCommand[1])
            {
                AddUserOptions o = cmd.AddUserOptions;
                // The user must resolve by id, email or display name, or the row fails before any
                // change.
                User user = await FindUser(cache, cmd.SourceInfo);
                // Empty cells mean no change.
                user.DisplayName = Or(o.FullName, user.DisplayName);
                user.EmailAddress = Or(o.EmailAddress, user.EmailAddress);
                // A user type that maps to an empty role leaves the current role unchanged, like
                // every other blank cell here.
                user.Role = Or(AddUserOptions.GetRole(o.UserType), user.Role);
                user.Title = Or(o.Title, user.Title);
                user.PhoneNumber = Or(o.PhoneNumber, user.PhoneNumber);
                user.EmployeeNumber = Or(o.EmployeeNumber, user.EmployeeNumber);
                // The whole user object is sent back, with the unchanged fields carrying their
                // current values.
                await client.UpdateUserAsync(user, token);
                this._caches.Remove(cmd.SourceDomain);
                await this.UpdateUserDetails(cmd, cache, client, user.Id);
                return string.Format("Success - User {0} updated.", user.Id);
            }

            // The user is looked up first, so the result can name who was deleted.
            if (command == ContentCommand.DeleteUserCommand[1])
            {
                User user = await FindUser(cache, cmd.SourceInfo);
                await client.DeleteUserAsync(user, token);
                this._caches.Remove(cmd.SourceDomain);
                return string.Format("Success - User '{0}' ({1}) deleted.", user.DisplayName, user.Id);
            }

            // A user is matched across domains by email address, not by id.
            if (command == ContentCommand.CopyUserCommand[1])
            {
                User user = await FindUser(cache, cmd.SourceInfo);
                MelletraDataCache destCache = await this.GetCache(cmd.DestinationDomain);
                if (await destCache.GetUserByEmail(user.EmailAddress) != null)
                {
                    return string.Format("Error - A user with the email address '{0}' already exists on '{1}'.", user.EmailAddress, cmd.DestinationDomain);
                }

                // The new id on the destination is returned and reported. Group memberships are
                // not copied.
                long userId = await this.CopyUser(destCache, user, sendNotification);
                this._caches.Remove(cmd.DestinationDomain);
                return string.Format("Success - User '{0}' copied to '{1}' with id {2}.", user.EmailAddress, cmd.DestinationDomain, userId);
            }

            // Copy and sync share member handling. They differ only in how the destination group
            // is obtained and in the removals at the end.
            if (command == ContentCommand.CopyUserGroupCommand[1] || command == ContentCommand.SyncUserGroupCommand[1])
            {
                // The group list gives only a summary, so the full group is fetched by id to get
                // its member ids.
                Group group = await cache.GetGroup(Find(await cache.GetGroups(), cmd.SourceInfo, g => g.Id, g => g.Name, "Group").Id);
                MelletraDataCache destCache = await this.GetCache(cmd.DestinationDomain);
                MitaLorClient destClient = await destCache.GetClient();
                Group destGroup;
                if (command == ContentCommand.CopyUserGroupCommand[1])
                {
                    // A copy fails if a group with the destination name already exists there,
                    // compared ignoring case.
                    if ((await destCache.GetGroups()).Any(g => string.Equals(g.Name, cmd.DestinationInfo, StringComparison.OrdinalIgnoreCase)))
                    {
                        return string.Format("Error - Group '{0}' already exists on '{1}'.", cmd.DestinationInfo, cmd.DestinationDomain);
                    }

                    // The new group is created with only its name. Members are added below.
                    destGroup = await destClient.CreateGroupAsync(new Group { Name = cmd.DestinationInfo }, token);
                }
                else
                {
                    // A sync needs the destination group to exist. It is resolved by id or name
                    // and fetched in full for its members.
                    destGroup = await destCache.GetGroup(Find(await destCache.GetGroups(), cmd.DestinationInfo, g => g.Id, g => g.Name, "Group").Id);
                }

                // Members are matched by email address; a member missing on the destination is
                // created there first.
                Dictionary<long, User> sourceUsers = await cache.GetUserCache();
                // Emails of source members, ignoring case. A sync uses them to decide which
                // destination members stay.
                var emails = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                // A snapshot of destination members taken before any additions. Users added below
                // are not in it, so the sync never removes them.
                List<long> destMembers = destGroup.UserIds ?? new List<long>(0);
                int added = 0, removed = 0;
                foreach (long memberId in group.UserIds ?? new List<long>(0))
                {
                    // Member ids missing from the source user cache are skipped. Their emails
                    // never enter the set.
                    if (!sourceUsers.TryGetValue(memberId, out User member))
                    {
                        continue;
                    }

                    // A null email is stored as "" so it can still be compared in the removal
                    // step.
                    emails.Add(member.EmailAddress ?? "");
                    User destUser = await destCache.GetUserByEmail(member.EmailAddress);
                    // A member with no destination account is created there first, with the source
                    // user's details.
                    long destUserId = destUser != null ? destUser.Id : await this.CopyUser(destCache, member, sendNotification);
                    // Users already in the destination group are not added again and do not count
                    // as added.
                    if (!destMembers.Contains(destUserId))
                    {
                        await destClient.AddGroupUserAsync(destGroup.Id.Value, destUserId, token);
                        added++;
                    }
                }

                if (command == ContentCommand.SyncUserGroupCommand[1])
                {
                    // Destination members that are not in the source group are taken out of the
                    // group; the users themselves are kept.
                    Dictionary<long, User> destUsers = await destCache.GetUserCache();
                    // E.g. source emails {a@x, b@x} and destination members 10 (a@x), 11 (c@x) and
                    // 12 (not in the cache): 11 and 12 are removed. ToList fixes the set before
                    // any delete.
                    foreach (long memberId in destMembers.Where(id => !destUsers.TryGetValue(id, out User u) || !emails.Contains(u.EmailAddress ?? "")).ToList())
                    {
                        await destClient.DeleteGroupUserAsync(destGroup.Id.Value, memberId, token);
                        removed++;
                    }
                }

                // The destination's users and groups changed, so its cache is dropped.
                this._caches.Remove(cmd.DestinationDomain);
                return string.Format("Success - Group '{0}' ({1}) on '{2}': {3} member(s) added, {4} removed.", destGroup.Name, destGroup.Id, cmd.DestinationDomain, added, removed);
            }

            if (command == ContentCommand.SharePageCommand[1])
            {
                AddPageOptions o = cmd.AddPageOptions;
                if (string.IsNullOrEmpty(o.UserId) && string.IsNullOrEmpty(o.UserGroupId))
                {
                    return "Error - 'User Id' or 'User Group Id' is required when sharing a page";
                }

                // The shared resource is the page whose id is in the PublicationGroupPageId cell.
                var content = new ShareContent { _Resources = new List<ShareContent.Resources> { new ShareContent.Resources { Type = "page", ID = o.PublicationGroupPageId } }, _Recipients = new List<ShareContent.Recipients>() };
                if (!string.IsNullOrEmpty(o.UserId))
                {
                    // Ids must be whole numbers. Text that is not a number throws, and the row
                    // fails with that message.
                    content._Recipients.Add(new ShareContent.Recipients { Type = "user", ID = int.Parse(o.UserId) });
                }

                if (!string.IsNullOrEmpty(o.UserGroupId))
                {
                    content._Recipients.Add(new ShareContent.Recipients { Type = "group", ID = int.Parse(o.UserGroupId) });
                }

                await client.ShareContentAsync(content, token);
                // The user name is shown when set, otherwise the group name.
                return string.Format("Success - Page {0} shared with {1}.", o.PublicationGroupPageId, Or(o.UserName, o.UserGroupName));
            }

            if (command == ContentCommand.CreatePublicationGroupCommand[1])
            {
                AddDeletePubGroupOptions o = cmd.AddDeletePubGroupOptions;
                // The contents cell holds the group as JSON. An empty cell deserializes to null,
                // so an empty group object is used.
                var publicationGroup = JsonConvert.DeserializeObject<SellaLor.Model.PublicationGroups.CreatePublicationGroup>(o.PublicationGroupContents ?? "")
                    ?? new SellaLor.Model.PublicationGroups.CreatePublicationGroup();
                // A title inside the JSON wins over the title cell.
                publicationGroup.Title = Or(publicationGroup.Title, o.PublicationGroupTitle);
                await client.CreatePublicationGroupAsync(publicationGroup, token);
                return string.Format("Success - Publication Group '{0}' created.", publicationGroup.Title);
            }

            if (command == ContentCommand.DeletePublicationGroupCommand[1])
            {
                AddDeletePubGroupOptions o = cmd.AddDeletePubGroupOptions;
                // The id must parse as an int, or the row fails before the delete is sent.
                await client.DeletePublicationGroupAsync(int.Parse(o.PublicationGroupId), token);
                return string.Format("Success - Publication Group {0} deleted.", o.PublicationGroupId);
            }

            if (command == ContentCommand.UpdatePDPPolicyCommand[1])
            {
                AddCreatePolicyOptions o = cmd.AddCreatePolicyOptions;
                // "All Rows" adds the user or group to the data set's open policy. A policy id
                // updates that policy, keeping its users, groups and other filters; otherwise a new
                // policy is created.
                bool allRows = string.Equals(o.FilterFieldName, "All Rows", StringComparison.OrdinalIgnoreCase);
                PdpPolicy policy = allRows ? await client.GetDefaultPdpPolicyAsync(o.DataSetId, token)
                    : !string.IsNullOrEmpty(o.PDPPolicyId) ? (await cache.GetPdpPolicy(o.DataSetId) ?? new List<PdpPolicy>(0)).FirstOrDefault(p => p.PdpPolicyId.ToString() == o.PDPPolicyId)
                    : new PdpPolicy { DataSourceId = o.DataSetId, Type = "user" };
                // Reached when the default policy comes back null, or when no cached policy has
                // the given id, or the cache returned none.
                if (policy == null)
                {
                    return string.Format("Error - PDP Policy '{0}' could not be found on data set '{1}'.", allRows ? "All Rows" : o.PDPPolicyId, o.DataSetId);
                }

                // Union adds the new id without repeating one. E.g. existing [3, 5] with user id
                // "5" stays [3, 5]. An empty cell adds nothing.
                policy.UserIds = (policy.UserIds ?? new List<int>()).Union(Ids(o.UserId)).ToList();
                policy.GroupIds = (policy.GroupIds ?? new List<int>()).Union(Ids(o.UserGroupId)).ToList();
                if (!allRows)
                {
                    // The filter on the same column is replaced, keeping its type and operator.
                    Parameter old = policy.Parameters?.FirstOrDefault(p => p.Name == o.FilterFieldName);
                    policy.Name = o.PDPPolicyName;
                    policy.Parameters = (policy.Parameters ?? new List<Parameter>()).Where(p => p != old).ToList();
                    // E.g. the value 'East|West' loses its quotes and becomes ["East", "West"],
                    // the same format the expanded policy sheet writes.
                    policy.Parameters.Add(new Parameter { Name = o.FilterFieldName, Type = old?.Type ?? "COLUMN", Operator = old?.Operator ?? "EQUALS", Not = old?.Not, Values = o.FilterFieldValue.Trim('\'').Split('|').ToList() });
                }

                // A policy built here has no id set, so it is created. One read from the server is
                // updated in place.
                if (policy.PdpPolicyId > 0)
                {
                    await client.UpdatePdpPolicyAsync(o.DataSetId, policy.PdpPolicyId, policy, token);
                    return string.Format("Success - PDP Policy '{0}' ({1}) updated.", policy.Name, policy.PdpPolicyId);
                }

                await client.CreatePdpPolicyAsync(o.DataSetId, policy, token);
                return string.Format("Success - PDP Policy '{0}' created.", policy.Name);
            }

            // The policy is named by id, or else by its name on the data set.
            if (command == ContentCommand.DeletePDPPolicyCommand[1])
            {
                AddCreatePolicyOptions o = cmd.AddCreatePolicyOptions;
                string policyId = o.PDPPolicyId;
                if (string.IsNullOrEmpty(policyId))
                {
                    // A null list means the policies cannot be read, which is reported separately
                    // from a name that is not found.
                    List<PdpPolicy> policies = await cache.GetPdpPolicy(o.DataSetId);
                    if (policies == null)
                    {
                        return string.Format("Error - You do not have access to the PDP Policies of data set '{0}'.", o.DataSetId);
                    }

                    // Only names are compared, since the id selector returns null. Several
                    // policies with the name fail the row.
                    policyId = Find(policies, o.PDPPolicyName, p => null, p => p.Name, "PDP Policy").PdpPolicyId.ToString();
                }

                await client.DeletePdpPolicyAsync(o.DataSetId, policyId, token);
                return string.Format("Success - PDP Policy {0} deleted from data set {1}.", policyId, o.DataSetId);
            }

            return string.Format("Error - Command '{0}' is not valid.", cmd.Command);
        }

        /// <summary>
        /// One cache per domain for the run. A command that changes a domain drops its cache, so
        /// later rows see the change.
        /// </summary>
        private async Task<MelletraDataCache> GetCache(string domain)
        {
            // Each domain signs in at most once per run, unless a command dropped its cache.
            if (!this._caches.TryGetValue(domain, out MelletraDataCache cache))
            {
                cache = new MelletraDataCache(domain, this.CancellationTokenSource);
                // A failed sign-in throws and the cache is not stored, so the next row for that
                // domain tries again.
                if (!await cache.EnsureAuthenticated())
                {
                    throw new InvalidOperationException(string.Format("Could not sign in to '{0}'.", domain));
                }

                this._caches[domain] = cache;
            }

            return cache;
        }

        /// <summary>
        /// Returns the card's data set id and the destination data set id: the one given, or else
        /// the destination data set with the same name. With no destination cache only the card's
        /// data set id is looked up.
        /// </summary>
        private async Task<Tuple<string, string>> GetDataSetIds(MitaLorClient client, MelletraDataCache destCache, string cardId, string destDataSetId, bool allowDuplicate)
        {
            // Only the card's first data source is used. A card with none fails its row, or only
            // that card in a page copy.
            CardWithDataset card = await client.GetCardDatasetAsync(cardId, this.CancellationTokenSource.Token);
            CardDataSource dataSet = card?.Datasources?.FirstOrDefault();
            if (dataSet == null)
            {
                throw new InvalidOperationException(string.Format("Could not find the data set of card {0}.", cardId));
            }

            if (string.IsNullOrEmpty(destDataSetId) && destCache != null)
            {
                // The destination data set is matched by name ignoring case. Several matches need
                // allowDuplicate.
                destDataSetId = Find(await destCache.GetDataSets(), dataSet.Name, d => null, d => d.Name, "DataSet", allowDuplicate).Id;
            }

            // Item1 is the card's current data set id and Item2 the destination data set id.
            return Tuple.Create(dataSet.Id, destDataSetId);
        }

        /// <summary>
        /// The shim reports failures only through its logger, so those messages make up the result.
        /// </summary>
        private string ShimResult(bool success, string message)
        {
            // Everything the shim logged for this row, joined with spaces.
            string log = string.Join(" ", this._log);
            if (success)
            {
                // E.g. success with log "Filter dropped." gives "Success - Card 'A' copied… Filter
                // dropped.". Trim removes the trailing space when the log is empty.
                return ("Success - " + message + " " + log).Trim();
            }

            // On failure the log comes first, and the "Error - " prefix is added only when the log
            // is empty.
            return string.IsNullOrEmpty(log) ? "Error - " + message : (log + " " + message).Trim();
        }

        /// <summary>
        /// Groups to add and remove (pipe separated names or ids), password and direct sign-on
        /// list, as set on an adduser or updateuser row.
        /// </summary>
        private async Task UpdateUserDetails(ContentCommand cmd, MelletraDataCache cache, MitaLorClient client, long userId)
        {
            CancellationToken token = this.CancellationTokenSource.Token;
            List<Group> groups = await cache.GetGroups();
            foreach (string group in (cmd.AddUserOptions.AddGroupIdOrName ?? "").Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // Names and ids are resolved against the group list read before the loop. A group
                // that cannot be found throws after earlier groups were already changed.
                await client.AddGroupUserAsync(Find(groups, group.Trim(), g => g.Id, g => g.Name, "Group").Id.Value, userId, token);
            }

            // Removals run after all additions, so a group listed in both cells ends with the user
            // removed.
            foreach (string group in (cmd.AddUserOptions.RemoveGroupIdOrName ?? "").Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
            {
                await client.DeleteGroupUserAsync(Find(groups, group.Trim(), g => g.Id, g => g.Name, "Group").Id.Value, userId, token);
            }

            // An empty password cell leaves the password as it is.
            if (!string.IsNullOrEmpty(cmd.AddUserOptions.Password))
            {
                await client.UpdateUserPasswordAsync(userId, cmd.AddUserOptions.Password, token);
            }

            // The option only ever adds the user to the direct sign-on list.
            if (cmd.Options.Contains(ContentCommand.AddUserToDirectSignOnListCommand))
            {
                await client.SingleSignOnListAddRemoveAsync(userId, true, token);
            }
        }

        /// <summary>
        /// Creates the user on the destination with the source user's details and returns its id.
        /// </summary>
        private async Task<long> CopyUser(MelletraDataCache destCache, User user, bool sendNotification)
        {
            var client = await destCache.GetClient();
            // The user is created with the destination domain's own client and the run's token, so
            // a cancel stops it too.
            User created = await client.CreateUserAsync(NewUserRequest(user.DisplayName, user.Role, user.EmailAddress, user.EmployeeNumber, user.Title, user.PhoneNumber), sendNotification, this.CancellationTokenSource.Token);
            return created.Id;
        }

        /// <summary>
        /// Shared by adduser and user copies so both build the request the same way.
        /// </summary>
        private static UserRequest NewUserRequest(string name, string role, string email, string employeeNumber, string title, string phone)
        {
            return new UserRequest
            {
                DisplayName = name,
                Role = role,
                Detail = new SimpleUserDetail { Email = email, EmployeeNumber = string.IsNullOrEmpty(employeeNumber) ? (long?)null : long.Parse(employeeNumber), Title = Or(title, null), PhoneNumber = Or(phone, null) }
            };
        }

        /// <summary>
        /// A user by id, by email address (text with an "@") or by display name.
        /// </summary>
        private static async Task<User> FindUser(MelletraDataCache cache, string idOrName)
        {
            // The id is compared as text first. Text containing "@" is then matched against
            // emails, anything else against display names.
            return Find(await cache.GetUsers(), idOrName, u => u.Id, u => idOrName.Contains("@") ? u.EmailAddress : u.DisplayName, "User");
        }

        /// <summary>
        /// The item whose id equals the text, or else the items whose name equals it, ignoring case.
        /// No match, or several name matches without allowDuplicate, is an error; with required
        /// false no match gives null.
        /// </summary>
        private static T Find<T>(IEnumerable<T> items, string idOrName, Func<T, object> id, Func<T, string> name, string what, bool allowDuplicate = false, bool required = true) where T : class
        {
            // Ids are compared as exact text, e.g. 123 matches only "123". A null id becomes "".
            List<T> matches = items.Where(i => Convert.ToString(id(i)) == idOrName).ToList();
            if (matches.Count == 0)
            {
                // Names are tried only when no id matched, ignoring case. So a page titled "42"
                // loses to a page whose id is 42.
                matches = items.Where(i => string.Equals(name(i), idOrName, StringComparison.OrdinalIgnoreCase)).ToList();
            }

            // E.g. "Sales" with no match throws "Page 'Sales' could not be found.", which becomes
            // the row's error.
            if (matches.Count == 0 && required)
            {
                throw new InvalidOperationException(string.Format("{0} '{1}' could not be found.", what, idOrName));
            }

            // With allowDuplicate, several name matches are allowed and the first in list order is
            // used.
            if (matches.Count > 1 && !allowDuplicate)
            {
                throw new InvalidOperationException(string.Format("More than one {0} is named '{1}'. Use its id, or set 'allowduplicate=true' in 'Options' to use the first.", what, idOrName));
            }

            // Null only when nothing matched and required was false.
            return matches.FirstOrDefault();
        }

        /// <summary>
        /// Id and PageId of a created page are text; Id wins when both are set.
        /// </summary>
        private static long GetPageId(Page page)
        {
            // Id is preferred when set. Text that is not a number throws.
            return long.Parse(!string.IsNullOrEmpty(page.Id) ? page.Id : page.PageId);
        }

        private static IEnumerable<int> Ids(string id)
        {
            // An empty cell gives no ids, so Union leaves the list as it was.
            return string.IsNullOrEmpty(id) ? new int[0] : new[] { int.Parse(id) };
        }

        private static string Or(string value, string fallback)
        {
            // Treats null and "" alike, so an empty cell falls back to the second value.
            return string.IsNullOrEmpty(value) ? fallback : value;
        }
    }
}
