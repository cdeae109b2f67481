/*
 * Runs the export, update and migrate operations behind a progress dialog. Process picks a path
 * based on HandlingType. Export and Migrate start a thread that builds one exporter per selected
 * option, fetches its data and logs it. When every exporter has run, completion raises
 * ExportDataComplete with the exporters that were not cancelled. Update starts a thread that
 * creates the exporter type named by DataHandler and pushes the worksheet's edits back. Initialize
 * must be called before Process. For Update, ExcelApp, Worksheet and DataHandler must also be set.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using SylaTra.Controls;
using SylaTra.Domain;
using SylaTra.Domain.Exporters;
using SylaTra.Logging;
using Melletra.DotNetCore.Connections.Client;
using Excel = Microsoft.Office.Interop.Excel;

namespace SylaTra.Utilities
{
    public class DataExporter : ProgressDlgController
    {
        public enum ProcessingType { Export, Update, Migrate }

        // Option identifiers
        public const string User = "User";
        public const string Groups = "Groups";
        public const string GroupDetails = "Groups and Users";
        public const string DataSet = "DataSet";
        public const string DataSetHistory = "DataSet History";
        public const string Card = "Card";
        public const string CardDataSetDetails = "Cards and DataSets";
        public const string Page = "Page";
        public const string PageCardDetails = "Pages and Cards";
        public const string PageUsersDetails = "Pages and Users";
        public const string DataFlow = "Data Flow";
        public const string DataFlowDetails = "Data Flow Details";
        public const string PublicationGroups = "Publication Groups";
        public const string PublicationGroups_MigratePages = "Publication Groups-MigratePages";
        public const string PublicationGroups_MigrateFilters = "Publication Groups-MigrateFilters";
        public const string PublicationGroups_MigratePublicationGroup = "Publication Groups-MigratePublicationGroup";
        public const string BeastModes = "Beast Modes";
        public const string PdpPolicies = "PDP Policies";
        public const string PdpPoliciesExpanded = "PDP Policies-Expanded";

        public delegate void ExportDataCompleteEventHandler(object sender, EventArgs e, List<BaseExporter> exporters);

        private ExportDataCompleteEventHandler _onExportDataComplete;
        /// <summary>
        /// Set by Initialize. It drives both which exporters run and the bullet list in the
        /// completion message.
        /// </summary>
        private List<string> _selectedDataSets;
        /// <summary>
        /// A new list is made at the start of every export run. It gathers the exporters that
        /// finished without being cancelled, and it is what the completion event hands on.
        /// </summary>
        private List<BaseExporter> _exporters;

        public ProcessingType HandlingType { get; set; }

        public Excel._Application ExcelApp { private get; set; }
        public Excel.Worksheet Worksheet { private get; set; }
        /// <summary>
        /// Must be a BaseExporter subtype with a constructor taking (DataExporter, string,
        /// MelletraDataCache, CancellationTokenSource), as Activator calls it that way.
        /// </summary>
        public Type DataHandler { private get; set; }

        #region Events

        /// <summary>
        /// Raised when an export is complete.
        /// </summary>
        public event ExportDataCompleteEventHandler ExportDataComplete
        {
            add { this._onExportDataComplete += value; }
            remove { this._onExportDataComplete -= value; }
        }

        #endregion

        /// <summary>
        /// Returns a new instance on every call, not a shared one.
        /// </summary>
        public static DataExporter GetInstance()
        {
            return new DataExporter();
        }

        public void Initialize(ProgressDlg dialog, List<string> selectedDataSets, string message, ProcessingType processingType = ProcessingType.Export)
        {
            // The base dialog setup runs first. The mode and the selection are then stored for
            // Process and ExportDataAsync to read.
            this.Initialize(dialog);
            this.HandlingType = processingType;
            this._selectedDataSets = selectedDataSets;

            dialog.UpdateInitialMessage(message);
        }

        public override string InitialProcessingMessage
        {
            get { return "Connecting to Melletra..."; }
        }

        /// <summary>
        /// Work is moved onto a new thread so that the caller, and the dialog it drives, is not
        /// blocked. Any mode other than Export or Migrate is treated as an update push.
        /// </summary>
        public override void Process()
        {
            if (this.HandlingType == ProcessingType.Export || this.HandlingType == ProcessingType.Migrate)
            {
                var exportThread = new Thread(new ThreadStart(ExportDataAsync));
                exportThread.Start();
            }
            else
            {
                var pushModificationsThread = new Thread(new ThreadStart(PushModificationsAsync));
                pushModificationsThread.Start();
            }
        }

        protected override void ProcessIsComplete()
        {
            this.SetCompleteMessage("Writing data to Excel...");
            // The selected options appear as a bulleted list. The first entry gets its prefix
            // here, and the rest get theirs from DataSetsToString.
            this.SetCompleteMessage("Finished exporting data from Melletra: \n\t- " + this.DataSetsToString());
            this.RaiseExportData(this._exporters);
        }

        /// <summary>
        /// This method is async void and is started from a Thread. Its code up to the first await
        /// runs on that thread, and the rest runs wherever each awaited task resumes. One cache,
        /// and so one client, is shared by every exporter in the run, so data already cached by one
        /// exporter is there for the next.
        /// </summary>
        private async void ExportDataAsync()
        {
            this._exporters = new List<BaseExporter>(15);
            var cache = new MelletraDataCache(this.Instance, this.CancellationTokenSource);
            var client = await cache.GetClient();

            var baseTitle = "Exporting Data from Melletra";
            foreach (string dataType in this._selectedDataSets)
            {
                // Cancellation is checked between options. Seeing it here returns without calling
                // CompleteProcessing, so ExportDataComplete is not raised.
                if (this.CancellationTokenSource.IsCancellationRequested)
                {
                    return;
                }

                BaseExporter exporter = null;

                switch (dataType)
                {
                    case User:
                        exporter = new UserExporter(this, this.Instance, cache, this.CancellationTokenSource);
                        break;
                    case Groups:
                        exporter = new GroupsExporter(this, this.Instance, cache, this.CancellationTokenSource);
                        break;
                    case GroupDetails:
                        exporter = new GroupDetailsExporter(this, this.Instance, cache, this.CancellationTokenSource);
                        break;
                    case DataSet:
                        exporter = new DataSetExporter(this, this.Instance, cache, this.CancellationTokenSource);
                        break;
                    case DataSetHistory:
                        exporter = new DataSetHistoryExporter(this, this.Instance, cache, this.CancellationTokenSource);
                        break;
                    case Card:
                        exporter = new CardExporter(this, this.Instance, cache, this.CancellationTokenSource);
                        break;
                    case CardDataSetDetails:
                        exporter = new CardDataSetDetailsExporter(this, this.Instance, cache, this.CancellationTokenSource);
                        break;
                    case Page:
                        exporter = new PageExporter(this, this.Instance, cache, this.CancellationTokenSource);
                        break;
                    case PageCardDetails:
                        exporter = new PageCardDetailsExporter(this, this.Instance, cache, this.CancellationTokenSource);
                        break;
                    case PageUsersDetails:
                        exporter = new PageUserDetailsExporter(this, this.Instance, cache, this.CancellationTokenSource);
                        break;
                    case DataFlow:
                        exporter = new DataFlowExporter(this, this.Instance, cache, this.CancellationTokenSource);
                        break;
                    case DataFlowDetails:
                        exporter = new DataFlowDetailsExporter(this, this.Instance, cache, this.CancellationTokenSource);
                        break;
                    case PublicationGroups:
                        // Each publication-group option makes an exporter only in its own mode.
                        // The plain option works only for Export, and the three migrate options
                        // only for Migrate. In the other mode the exporter stays null and the
                        // option is skipped.
                        if (this.HandlingType == ProcessingType.Export)
                        {
                            exporter = new PublicationGroupsExporter(this, this.Instance, cache, this.CancellationTokenSource);
                        }

                        break;
                    case PublicationGroups_MigratePages:
                        if (this.HandlingType == ProcessingType.Migrate)
                        {
                            exporter = new MigratePublicationGroupsPageExporter(this, this.Instance, cache, this.CancellationTokenSource);
                        }

                        break;
                    case PublicationGroups_MigrateFilters:
                        if (this.HandlingType == ProcessingType.Migrate)
                        {
                            exporter = new MigratePublicationGroupsFilterExporter(this, this.Instance, cache, this.CancellationTokenSource);
                        }
                        break;
                    case PublicationGroups_MigratePublicationGroup:
                        if (this.HandlingType == ProcessingType.Migrate)
                        {
                            exporter = new MigratePublicationGroupsExporter(this, this.Instance, cache, this.CancellationTokenSource);
                        }
                        break;
                    case BeastModes:
                        exporter = new BeastModesExporter(this, this.Instance, cache, this.CancellationTokenSource);
                        break;
                    case PdpPolicies:
                        exporter = new PdpPolicyExporter(this, this.Instance, cache, this.CancellationTokenSource);
                        break;
                    case PdpPoliciesExpanded:
                        exporter = new PdpPolicyExpandedExporter(this, this.Instance, cache, this.CancellationTokenSource);
                        break;
                }

                try
                {
                    if (exporter != null)
                    {
                        // The progress bar is reset and its message replaced for each exporter, so
                        // every data type shows progress from zero.
                        this.ResetProgressBar();
                        exporter.TitleMessage = baseTitle;
                        this.UpdateProgressTitle(baseTitle);
                        this.UpdateProgressBar(exporter.ProgressBarMessage);
                        var canceled = false;
                        try
                        {
                            await exporter.FetchData();
                            // Logging runs only after a successful fetch and shares the
                            // cancellation token; a failure to log leaves the export as it is.
                            await SylaTra.Logging.LoggingUtility.LogExport(this.CancellationTokenSource.Token, client.Connection,
                                client, dataType, this.Instance).ContinueWith(t => { });
                        }
                        catch (OperationCanceledException)
                        {
                            // A cancelled exporter is kept out of _exporters, so its part-filled
                            // data is not passed on to the completion event.
                            canceled = true;
                        }
                        catch (Exception ex)
                        {
                            // Any other failure is passed to the exporter itself, and that
                            // exporter is still added to the list below.
                            exporter.HandleErrorState(ex);
                        }

                        if (!canceled)
                        {
                            this._exporters.Add(exporter);
                        }
                    }

                }
                catch (OperationCanceledException)
                {
                }

                exporter = null;
            }

            // Reached only after every selected option has been handled without returning early on
            // cancellation.
            this.CompleteProcessing();
        }

        public void PushModificationsAsync()
        {
            var cache = new MelletraDataCache(this.Instance, this.CancellationTokenSource);
            // Only the types, not the instances, are checked here. A DataHandler that is not a
            // BaseExporter, or that has no matching constructor, fails at this point, on the
            // worker thread.
            var exporter = (BaseExporter)Activator.CreateInstance(this.DataHandler, this, this.Instance, cache, this.CancellationTokenSource);
            exporter.PushModifications(this.ExcelApp, this.Worksheet);
        }

        private string DataSetsToString()
        {
            if (this._selectedDataSets == null || this._selectedDataSets.Count <= 0)
            {
                return "[ERROR]";
            }

            // Example: the selection ["User", "Card"] gives "User\n\t- Card". The caller's own
            // leading "\n\t- " then makes each entry its own bullet. A null or empty selection
            // yields "[ERROR]" instead.
            return String.Join("\n\t- ", this._selectedDataSets.ToArray(), 0, this._selectedDataSets.Count);
        }

        private void RaiseExportData(List<BaseExporter> exporters)
        {
            // The handler is checked for null first, so with no subscribers nothing is invoked.
            if (this._onExportDataComplete != null)
            {
                this._onExportDataComplete(this, EventArgs.Empty, exporters);
            }
        }
    }
}
