/*
 * Adds an Excel ribbon add-in that inserts command rows into the active worksheet, runs them, and
 * writes results and exported data back into worksheets. Most ribbon clicks go to AddCommand,
 * which finds the first empty row with GetNextFreeLine and writes the command header once,
 * followed by the command row. To execute, the code searches the sheet with the shared static
 * ExcelParser for a known header row. It then hands the parser to a CommandExecuter inside a
 * progress dialog, and the completion event writes each result to a sheet named after the current
 * one plus "Output". Exports arrive as delimited files that WriteData loads into new sheets
 * through a text query table and then deletes. Each workbook activation re-checks connections on a
 * background thread, which enables or disables the export and execute buttons.
 */
using AddinExpress.MSO;
using Melletra.DotNetCore.CheckForNewerVersion.Utilities;
using Melletra.DotNetCore.Connections.Client;
using Melletra.DotNetCore.Connections.Helpers;
using Melletra.DotNetCore.UI.Controls.Connections;
using static Melletra.DotNetCore.Utility.Constants;
using SylaTra.Controls;
using SylaTra.Domain;
using SylaTra.Domain.Exporters;
using SylaTra.Utilities;
using MitaLor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using Microsoft.Office.Interop.Excel;
using System.IO;
using System.Threading.Tasks;
using Melletra.DotNetCore.Utility;
using SylaTra.Properties;
using System.Drawing;
using DevExpress.XtraEditors;
using RibbonControlSize = AddinExpress.MSO.ADXRibbonXControlSize;
using System.Collections.Concurrent;
using Excel = Microsoft.Office.Interop.Excel;

namespace SylaTra
{
    //  Replace the GUID in the GuidAttribute below with a new GUID you generate in Visual Studio using
    //   Tools | Create GUID. The new version of the add-in is considered a
    //     brand new add-in for Excel and it requires a unique GUID
    // Also, would be best to change the ProgId if you resign this version of the Melletra add-in
    // a different code signer.
    // ProgId parameter is necessary is the add-in is digitally signed.
    [GuidAttribute("3DE2846E-D8F4-4C9A-87ED-C447AD528BB9")]
    [ProgId("SylaTra.AddinModule")]
    public partial class SylaTraModule : ADXAddinModule
    {
        #region Private Variables
        /// <summary>
        /// Used as the tab caption and add-in name; SylaTra_AddinStartupComplete upper-cases it
        /// when the Excel version starts with "15".
        /// </summary>
        private const string RibbonTitle = "SylaTra";
        /// <summary>
        /// Passed with ExcelBrowserEmulationValue to WindowsRegistry.SetBrowserEmulation during
        /// StartupSteps.
        /// </summary>
        private const string ExcelAppExecutableName = "Excel.exe";
        /// <summary>
        /// Static list of the seven command column titles, filled in SylaTra_AddinStartupComplete;
        /// AddCommand and the execute handlers read it, so it is null until startup has run.
        /// </summary>
        private static List<string> _headers;
        /// <summary>
        /// Static result column titles: "Result", "Timestamp", then the seven command titles, nine
        /// entries in all.
        /// </summary>
        private static List<string> _resultHeaders;
        /// <summary>
        /// Shared by GetHeaderRowLocation and HandleCommandExecuter; each Parse call resets its
        /// CurrentRow, so any header search repositions it.
        /// </summary>
        private static ExcelParser _parser;
        /// <summary>
        /// Kept so the help window is reused rather than opened again while it is still alive.
        /// </summary>
        private Controls.HelpDlg _helpDlg;
        /// <summary>
        /// Created on the StartupSteps thread; until then the About gallery item does nothing
        /// because of the null check in HelpRibbonGallery_OnAction.
        /// </summary>
        private Melletra.DotNetCore.UI.Controls.About.AboutDlg _aboutDlg;
        #endregion
        #region Constructor
        /// <summary>
        /// Visual styles are enabled before InitializeComponent creates the ribbon components; the
        /// parser is static, so every new module instance replaces the shared one.
        /// </summary>
        public SylaTraModule()
        {
            System.Windows.Forms.Application.EnableVisualStyles();
            InitializeComponent();
            _parser = new ExcelParser();
        }
        #endregion
        #region Add-In Express automatic code

        /// <summary>
        /// Lazily creates the component container that the designer code hands to every ribbon
        /// control.
        /// </summary>
        public override IContainer GetContainer()
        {
            if (components == null)
                components = new Container();
            return components;
        }

        /// <summary>
        /// COM registration hook that Add-in Express needs to register the add-in for Excel.
        /// </summary>
        [ComRegisterFunction()]
        public static void AddinRegister(System.Type t)
        {
            ADXAddinModule.ADXRegister(t);
        }

        /// <summary>
        /// Counterpart of AddinRegister, called when the assembly is unregistered from COM.
        /// </summary>
        [ComUnregisterFunction()]
        public static void AddinUnregister(System.Type t)
        {
            ADXAddinModule.ADXUnregister(t);
        }

        public override void UninstallControls()
        {
            base.UninstallControls();
        }
        #endregion

        /// <summary>
        /// The as-cast yields null when the current Add-in Express module is not a SylaTraModule.
        /// </summary>
        public static SylaTraModule CurrentInstance
        {

            get { return ADXAddinModule.CurrentInstance as SylaTraModule; }

        }

        /// <summary>
        /// Null when the host is not Excel; most helpers below dereference it without a check.
        /// </summary>
        public Microsoft.Office.Interop.Excel._Application ExcelApp
        {
            get { return HostApplication as Microsoft.Office.Interop.Excel._Application; }

        }

        #region Events
        /// <summary>
        /// ConnectToMelletra is subscribed to the dialog's server-connected event, so the ribbon
        /// captions and enabled states refresh as soon as a connection is made.
        /// </summary>
        void ConnectButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {

            using (var manageConnectionsDlg = new ManageConnectionsDlg(Product.Admin))
            {
                manageConnectionsDlg.OnServerConnected += new ManageConnectionsDlg.ServerConnectedEventHandler(ConnectToMelletra);
                manageConnectionsDlg.ShowDialog(GetExcelAsWindow());
            }
        }

        /// <summary>
        /// Blocked while a cell is being edited; exported files come back through
        /// ExportDataComplete, and any exception from creating or showing the dialog ends the click
        /// with no message.
        /// </summary>
        void ExportDataRibbonButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            if (ExcelIsInEditMode())
            {
                XtraMessageBox.Show("You cannot export Sylatra data while editing a cell.  Please press 'Enter' or 'ESC' to exit Edit Mode and try again.", "Cannot Execute Commands", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            try
            {
                using (Controls.ExportData.ExportMelletraDataDlg dlg = new Controls.ExportData.ExportMelletraDataDlg(GetExcelAsWindow(), null))
                {
                    dlg.OnExportDataComplete += new DataExporter.ExportDataCompleteEventHandler(ExportDataComplete);
                    dlg.ShowDialog(GetExcelAsWindow());
                }
            }
            catch (System.Exception)
            {

            }
        }

        /// <summary>
        /// Like every one-line insert handler below, it passes a command template list to
        /// AddCommand, which appends it under the command header on the active sheet.
        /// </summary>
        void CopyCardButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            AddCommand(Domain.ContentCommand.CopyCardCommand);
        }

        void SyncCardButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            AddCommand(Domain.ContentCommand.SyncCardCommand);
        }

        void ChangeDatasetRibbonButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            AddCommand(Domain.ContentCommand.ChangeDatasetCommand);
        }

        void CopyPageButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            AddCommand(Domain.ContentCommand.CopyPageCommand);
        }

        void SyncPageButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            AddCommand(Domain.ContentCommand.SyncPageCommand);
        }

        void MovePageButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            // Bound to the "Change Parent" ribbon button in the designer.
            AddCommand(Domain.ContentCommand.ChangeParentPageCommand);
        }

        void CreatePageButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            AddCommand(Domain.ContentCommand.CreatePageCommand);
        }

        void DeleteDataSetRibbonButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            AddCommand(Domain.ContentCommand.DeleteDataSetCommand);
        }

        void CopyUserButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            AddCommand(Domain.ContentCommand.CopyUserCommand);
        }

        void AddUserButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            AddCommand(Domain.ContentCommand.AddUserCommand);
        }

        void DeleteUserButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            AddCommand(Domain.ContentCommand.DeleteUserCommand);
        }

        void UpdateUserButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            AddCommand(Domain.ContentCommand.UpdateUserCommand);
        }

        void CopyUserGroupButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            AddCommand(Domain.ContentCommand.CopyUserGroupCommand);
        }

        void SyncUserGroupButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            AddCommand(Domain.ContentCommand.SyncUserGroupCommand);
        }

        /// <summary>
        /// Settings are read again after the modal dialog closes, so the command and migration
        /// groups show or hide to match any change made in it.
        /// </summary>
        void SettingsButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            using (Controls.SettingsDlg settingsDlg = new SylaTra.Controls.SettingsDlg())
            {
                settingsDlg.ShowDialog();
            }
            MitaLorSettings mitaLorSettings = new MitaLorSettings();
            InsertCommandsRibbonGroup.Visible = mitaLorSettings.AdminCommandsEnabled;
            FeatureMigrationRibbonGroup.Visible = mitaLorSettings.AdminMigrationEnabled;
        }

        /// <summary>
        /// Indexes follow the order in which the designer adds the gallery items: 0 is
        /// Documentation and 1 is About.
        /// </summary>
        void HelpRibbonGallery_OnAction(object sender, IRibbonControl control, string selectedId, int selectedIndex)
        {
            if (selectedIndex == 0)
            {
                // A closed modeless help window is disposed, so it is rebuilt; an open one is
                // shown again and brought to the front.
                if (_helpDlg == null || _helpDlg.IsDisposed)
                {
                    _helpDlg = new HelpDlg();
                    _helpDlg.Show();
                }
                else if (_helpDlg != null)
                {
                    _helpDlg.Show();
                    _helpDlg.BringToFront();
                }
            }
            else if (selectedIndex == 1 && _aboutDlg != null)
            {
                // A disposed About dialog is rebuilt with the same product constants as in
                // StartupSteps before it is shown modally over Excel.
                if (_aboutDlg.IsDisposed)
                    _aboutDlg = new Melletra.DotNetCore.UI.Controls.About.AboutDlg(Product.Admin, Utilities.Constants.ApplicationDescription, Utilities.Constants.GetNewVersionUrl, Utilities.Constants.SetupFileUrl, Utilities.Constants.LocalVersion);
                _aboutDlg.ShowDialog(GetExcelAsWindow());
            }
        }

        /// <summary>
        /// Five header layouts are tried in the order listed; the first layout found in the sheet
        /// decides the header row used for the run.
        /// </summary>
        void CommandsButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            List<List<string>> headers = new List<List<string>>();

            //  Cards and Pages Commands Header
            headers.Add(_headers);
            //  Share Page Command Header
            headers.Add(Domain.ContentCommand.SharePageCommandHeader);
            //  Delete Publication Header
            headers.Add(Domain.ContentCommand.DeletePublicationGroupCommandHeader);
            //  PDP Management Header
            headers.Add(Domain.ContentCommand.UpdatePDPPolicyCommandHeader);
            //  Delete PDP Policy Header
            headers.Add(Domain.ContentCommand.DeletePDPPolicyCommandHeader);

            HandleCommandExecuter(headers);
        }

        /// <summary>
        /// Runs the commands on the active sheet after three guards: no cell edit in progress, not
        /// an output sheet, and a recognised header row present.
        /// </summary>
        private void HandleCommandExecuter(List<List<string>> headers)
        {
            if (ExcelIsInEditMode())
            {
                XtraMessageBox.Show("You cannot execute Melletra commands while editing a cell.  Please press 'Enter' or 'ESC' to exit Edit Mode and try again.", "Cannot Execute Commands", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            string currentSheetName = GetCurrentSheetName();

            // The check ignores case; for example, "UsersOutput" is refused, and the message drops
            // the last six characters to suggest the "Users" sheet.
            if (!string.IsNullOrEmpty(currentSheetName) && currentSheetName.ToLower().EndsWith("output"))
            {
                XtraMessageBox.Show(string.Format(@"You cannot run commands from the 'Output' worksheet.{0}Please select the '{1}' commands worksheet and excecute again.", Environment.NewLine, currentSheetName.Substring(0, currentSheetName.Length - 6)), "Cannot Execute Results Worksheet", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // GetHeaderRowLocation returns the 1-based Excel row of the matching header, or -1
            // when none of the layouts matches.
            int row = GetHeaderRowLocation(headers);
            if (row <= 0)
            {
                XtraMessageBox.Show(string.Format(@"No commands could be found in this worksheet.{0}Please insert some commands on this worksheet and excecute again.", Environment.NewLine), "No Commands Found", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Parse resets CurrentRow to zero, so the start position is assigned only after
            // parsing.
            _parser.Parse(ExcelApp);
            _parser.CurrentRow = row + 1;

            CommandExecuter executer = CommandExecuter.GetInstance();
            // GetInstance makes a new executer for every run, so each run has one handler.
            executer.CommandsComplete += new CommandExecuter.CommandsCompleteEventHandler(CommandsComplete);

            // The executer is initialized with the dialog and the positioned parser before the
            // modal dialog is shown, and its results arrive in CommandsComplete.
            using (var dlg = new Controls.ProgressDlg(executer, false, null, true))
            {
                dlg.Size = new System.Drawing.Size(563, 226);
                executer.Initialize(dlg, _parser);
                dlg.ShowDialog(GetExcelAsWindow());
            }
        }

        /// <summary>
        /// Fixed list of the three publication-group items handed to the migration exporter's
        /// Initialize call.
        /// </summary>
        private List<string> GetListOfSelectedData()
        {
            return new List<String> { "Publication Groups-MigratePages",
                               "Publication Groups-MigrateFilters",
                               "Publication Groups-MigratePublicationGroup"} ;
        }

        /// <summary>
        /// Nothing is written for an empty result list; the sheet name is read before activation,
        /// so it is the command sheet's name, for example "Users" giving "UsersOutput".
        /// </summary>
        private void CommandsComplete(object sender, EventArgs e, List<Domain.ContentCommand> results)
        {
            if (results.Count > 0)
            {
                string currentSheetName = GetCurrentSheetName();
                string resultSheetName = string.Format("{0}Output", currentSheetName);

                Worksheet resultSheet = CreateOrFetchWorksheet(resultSheetName);
                // Activation is required because AddResult, GetNextFreeLine and WriteLine all work
                // on whatever sheet is active.
                resultSheet.Activate();

                foreach (Domain.ContentCommand result in results)
                {
                    // Each result is appended at the next free row, and the nine-column result
                    // header is written only when the sheet does not already contain it.
                    AddResult(result);
                }

                if (resultSheet != null)
                    if (Marshal.IsComObject(resultSheet)) Marshal.ReleaseComObject(resultSheet);
            }
        }

        /// <summary>
        /// Exporters without a data file, or whose file no longer exists, are skipped; each
        /// remaining one gets a new sheet.
        /// </summary>
        private void ExportDataComplete(object sender, EventArgs e, List<BaseExporter> exporters)
        {
            // For every exporter that was selected write the data to its own worksheet
            foreach (var exporter in exporters)
            {
                if (exporter.DataFileInfo != null && exporter.DataFileInfo.Exists)
                {
                    WriteData(exporter.SheetName, exporter.GetType().FullName, exporter.DataFileInfo);
                }
            }
        }

        /// <summary>
        /// Loads one delimited export file into a new sheet starting at A1, then releases the COM
        /// objects it used and deletes the file.
        /// </summary>
        private void WriteData(string sheetName, string exporterType, FileInfo dataFileInfo)
        {
            Worksheet sheet = null;
            QueryTables queryTables = null;
            QueryTable queryTable = null;
            Range dataRange = null;

            try
            {
                // Use the passed in sheetName
                sheetName = NextAvailableSheetName(sheetName);
                // Create or fetch our sheet that is going to host our query
                sheet = CreateOrFetchWorksheet(sheetName);
                //  Set some properties on this worksheet for Admin version number and Export Type
                ExcelProperties.SetProperty(ExcelApp, ExcelProperties.Property.ExportType, exporterType);

                //  Go ahead and call Activate here since it does not need to run in the background thread and does not
                //  work in the deprecated Add-In Express.  It would fail to write the query table and put the following
                //  error in the output sheet:  "#REF!"
                try
                {
                    sheet.Activate();
                }
                catch (Exception ex)
                {
                    // The inner exception's message is preferred when there is one, because it
                    // usually carries the underlying COM error.
                    string exMessage = "Error writting data to Excel:";
                    if (ex.InnerException != null)
                        exMessage = string.Format("{0}{1}{2}", exMessage, Environment.NewLine, ex.InnerException.Message);
                    else
                        exMessage = string.Format("{0}{1}{2}", exMessage, Environment.NewLine, ex.Message);

                    XtraMessageBox.Show(exMessage, "ERROR!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                // Set range on the sheet where 
                dataRange = (Range)sheet.Cells.Range["A1", Type.Missing];
                // Create query table that is where the data export file is
                queryTables = sheet.QueryTables;
                // The "TEXT;" prefix makes the query table read a local text file, and its output
                // starts at cell A1.
                queryTable = queryTables.Add(@"TEXT;" + dataFileInfo.FullName, dataRange, Type.Missing);
                // Set some property on the query table that's specific to our usage
                queryTable.AdjustColumnWidth = true;
                // Comma-delimited parsing with double-quote qualifiers lets quoted fields contain
                // commas.
                queryTable.TextFileParseType = XlTextParsingType.xlDelimited;
                queryTable.TextFileTextQualifier = XlTextQualifier.xlTextQualifierDoubleQuote;
                queryTable.TextFileCommaDelimiter = true;
                // Refresh performs the load, so it must follow every parsing setting above.
                queryTable.Refresh(Type.Missing);
            }
            finally
            {
                // We need to remove our instances of Excel or they will just continue
                // to hang around even after Excel has been closed causing orphaned Excel
                // processes to hang around in Task Manager
                if (sheet != null)
                {
                    // Each COM wrapper is released separately; the sheet, range, table and
                    // collection are all distinct references.
                    if (Marshal.IsComObject(sheet)) Marshal.ReleaseComObject(sheet);
                }
                if (dataRange != null)
                {
                    if (Marshal.IsComObject(dataRange)) Marshal.ReleaseComObject(dataRange);
                }
                if (queryTable != null)
                {
                    if (Marshal.IsComObject(queryTable)) Marshal.ReleaseComObject(queryTable);
                }
                if (queryTables != null)
                {
                    if (Marshal.IsComObject(queryTables)) Marshal.ReleaseComObject(queryTables);
                }

                // The file is deleted in the finally block, so it is removed even when the load
                // failed; a failed delete is ignored.
                if (dataFileInfo.Exists)
                {
                    try
                    {
                        dataFileInfo.Delete();
                    }
                    catch (Exception)
                    {

                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Sets the tab caption, hooks the client's authorization events and builds the static
        /// header lists. It then moves the slower version check and dialog creation onto a
        /// background thread.
        /// </summary>
        private void SylaTra_AddinStartupComplete(object sender, EventArgs e)
        {
            if (ExcelApp != null)
            {
                // For example, Version "15.0" gives the caption "SYLATRA", while "16.0" keeps
                // "SylaTra".
                if (!string.IsNullOrEmpty(ExcelApp.Version) && ExcelApp.Version.StartsWith("15", StringComparison.CurrentCultureIgnoreCase))
                {
                    SylaTraRibbon.Caption = RibbonTitle.ToUpper();
                }
                else
                {
                    SylaTraRibbon.Caption = RibbonTitle;
                }
            }
            ClientManager.SetUIContext();
            // The unauthorized-request handler gets Excel's window as owner so that any prompt it
            // raises appears over Excel.
            MitaLorClient.OnUnauthorizedRequest += ClientManager.GetUnauthorizedConnectionHandler(GetExcelAsWindow(), Product.Admin);
            MitaLorClient.OnUnpermissionedRequest += new UnpermissionedRequestHandler(ClientManager.UnpermissionedRequest);
            try
            {
                _helpDlg = new Controls.HelpDlg();
            }
            catch (System.Exception)
            {

            }
            try
            {
                MitaLorSettings mitaLorSettings = new MitaLorSettings();
                InsertCommandsRibbonGroup.Visible = mitaLorSettings.AdminCommandsEnabled;
                FeatureMigrationRibbonGroup.Visible = mitaLorSettings.AdminMigrationEnabled;
            }
            catch (System.Exception)
            {

            }

            // The lists are static and survive across module instances, so they are built only
            // when they are missing or empty.
            if (_headers == null || _headers.Count <= 0)
            {
                _headers = new List<string>(7);
                _headers.Add("Active");
                _headers.Add("Command");
                _headers.Add("Source Domain");
                _headers.Add("Source Info");
                _headers.Add("Destination Domain");
                _headers.Add("Destination Info");
                _headers.Add("Options");
            }
            if (_resultHeaders == null || _resultHeaders.Count <= 0)
            {
                _resultHeaders = new List<string>(9);
                _resultHeaders.Add("Result");
                _resultHeaders.Add("Timestamp");
                // The command titles follow "Result" and "Timestamp", matching the column order
                // that AddResult writes.
                _resultHeaders.AddRange(_headers);
            }
            //Just to make sure everything is initialized and ready to go
            Domain.ContentCommand.Initialize();
            // StartupSteps runs on its own thread, so the network version check and any update
            // dialog do not hold up the startup event.
            System.Threading.Thread execute = new System.Threading.Thread(new System.Threading.ThreadStart(StartupSteps));
            execute.Start();
        }

        /// <summary>
        /// Builds the About dialog, sets Excel's browser emulation registry value and checks for a
        /// newer version; any failure is swallowed, so startup continues regardless.
        /// </summary>
        private void StartupSteps()
        {

            try
            {
                Controls.MelletraConnectionDlg dummyLoadCache = new Controls.MelletraConnectionDlg();
                _aboutDlg = new Melletra.DotNetCore.UI.Controls.About.AboutDlg(Product.Admin, Utilities.Constants.ApplicationDescription, Utilities.Constants.GetNewVersionUrl, Utilities.Constants.SetupFileUrl, Utilities.Constants.LocalVersion);
                GetExcelAsWindow();
                WindowsRegistry.SetBrowserEmulation(ExcelAppExecutableName, ExcelBrowserEmulationValue);
                Melletra.DotNetCore.CheckForNewerVersion.Domain.CurrentVersion currentVersion = VersionUtility.GetCurrentVersion(Utilities.Constants.GetNewVersionUrl);
                // The update dialog appears only when the published version asks users to be
                // notified and is newer than LocalVersion.
                if (VersionUtility.NotifyUserOfUpdate(currentVersion, Product.Admin) && VersionUtility.NewerVersionAvailable(currentVersion, Utilities.Constants.LocalVersion))
                {
                    using (Melletra.DotNetCore.CheckForNewerVersion.Controls.CheckForNewerVersionDlg newVersionDlg = new Melletra.DotNetCore.CheckForNewerVersion.Controls.CheckForNewerVersionDlg(Product.Admin, Utilities.Constants.ApplicationDescription, Utilities.Constants.GetNewVersionUrl, Utilities.Constants.SetupFileUrl, Utilities.Constants.LocalVersion, currentVersion))
                        newVersionDlg.ShowDialog(GetExcelAsWindow());
                }
            }
            catch (System.Exception)
            {

            }
        }

        /// <summary>
        /// Every workbook activation starts a new thread that re-checks connections and refreshes
        /// the button states.
        /// </summary>
        private void adxExcelAdminAppEvents_WorkbookActivate(object sender, object hostObj)
        {
            try
            {
                StartConnectToMelletraThread();
            }
            catch (System.Exception)
            {

            }
        }

        private void StartConnectToMelletraThread()
        {
            Thread execute = new Thread(new ThreadStart(ConnectToMelletraAsync));
            execute.Start();
        }

        /// <summary>
        /// ThreadStart needs a void method, so this async void wrapper awaits ConnectToMelletra
        /// with null arguments.
        /// </summary>
        private async void ConnectToMelletraAsync()
        {
            await ConnectToMelletra(null, null);
        }

        /// <summary>
        /// Has the ServerConnectedEventHandler shape used in ConnectButton_OnClick. An exception
        /// from the check counts as not connected.
        /// </summary>
        private async Task ConnectToMelletra(object sender, EventArgs e)
        {
            bool allowConnectionOptions = false;
            try
            {
                if (await Connected())
                {
                    ConnectButton.Caption = @"Connected";
                    allowConnectionOptions = true;
                }
                else
                {
                    ConnectButton.Caption = @"Connect to Melletra";
                }
            }
            catch (System.Exception)
            {
                ConnectButton.Caption = @"Connect to Melletra";
                allowConnectionOptions = false;
            }

            // The designer starts the Connect button disabled with a "Connecting…" caption, and
            // this line enables it once the check is done; the other three buttons follow the
            // check result.
            ConnectButton.Enabled = true;
            ExportDataRibbonButton.Enabled = allowConnectionOptions;
            ExecuteCommandsRibbonButton.Enabled = allowConnectionOptions;
            ExecuteFeatureMigrationRibbonButton.Enabled = allowConnectionOptions;
        }

        /// <summary>
        /// Reports whether any saved connection exists for Product.Admin, without testing whether a
        /// server answers.
        /// </summary>
        private async Task<bool> Connected()
        {
            return (await AccountHelper.GetConnectionHelper().GetConnections(Product.Admin)).HasConnections;
        }

        #region Utility methods
        /// <summary>
        /// Passed with the Excel executable name to SetBrowserEmulation in StartupSteps.
        /// </summary>
        private const decimal ExcelBrowserEmulationValue = 11000;

        /// <summary>
        /// Wraps Excel's main window handle in a NativeWindow so dialogs can take Excel as their
        /// owner; a new wrapper is made on every call.
        /// </summary>
        private System.Windows.Forms.NativeWindow GetExcelAsWindow()
        {
            System.Windows.Forms.NativeWindow nativeWin = new System.Windows.Forms.NativeWindow();
            Microsoft.Office.Interop.Excel._Application excelApplication = HostApplication as Microsoft.Office.Interop.Excel._Application;
            nativeWin.AssignHandle(new IntPtr(excelApplication.Hwnd));
            return nativeWin;
        }

        /// <summary>
        /// Wraps a single header layout for GetHeaderRowLocation; any match at row 1 or below
        /// counts as present.
        /// </summary>
        private bool SheetHasHeaders(List<string> header)
        {
            List<List<string>> headers = new List<List<string>>();
            headers.Add(header);
            return GetHeaderRowLocation(headers) >= 1;
        }

        /// <summary>
        /// Returns the row the first row that contains headers.  If no headers are found -1 is returned.
        /// </summary>
        /// <param name="headers"></param>
        /// <returns></returns>
        private int GetHeaderRowLocation(List<List<string>> headers)
        {

            // Each layout re-parses the sheet from row 1. The parser sizes the sheet by moving
            // down and right from A1 with End, so only that block is scanned.
            foreach (List<string> header in headers)
            {
                string expectedHeaderText = string.Join(",", header).ToLower().TrimEnd(',');
                int counter = 1;
                // Parse sets CurrentRow back to zero, which makes counter equal the Excel row
                // being read.
                _parser.Parse(ExcelApp);
                while (_parser.HasNextRow())
                {
                    try
                    {
                        List<object> rowData = _parser.NextRow();
                        // Null cells join as empty text, and trailing commas are trimmed, so
                        // trailing blank cells are ignored; for example, ["Active","Command",null]
                        // becomes "active,command" and matches that header.
                        string actualHeaderText = string.Join(",", rowData).ToLower().TrimEnd(',');

                        if (actualHeaderText == expectedHeaderText)
                        {
                            return counter;
                        }
                        counter++;
                    }
                    catch (System.Exception)
                    {

                    }
                }
            }
            // Reached when no row of any layout matched, or when the list of layouts is empty.
            return -1;
        }

        /// <summary>
        /// Returns the index of where the next free line can be written
        /// </summary>
        /// <returns></returns>
        private int GetNextFreeLine()
        {
            // Scans the active sheet from row 1 with COUNTA on each entire row and stops at the
            // first row holding no values. For example, with rows 1 to 3 filled it returns 4, even
            // if later rows also hold data.
            int currentRow = 0;
            double rowDataCount = 1;

            while (rowDataCount > 0)
            {
                string currentCell = "A" + (++currentRow).ToString();
                Range currentRange = ExcelApp.get_Range(currentCell, currentCell).EntireRow;
                rowDataCount = ExcelApp.WorksheetFunction.CountA(currentRange);
            }
            return currentRow;
        }

        /// <summary>
        /// Writes the items left to right from column 1 of the given row on the active sheet;
        /// errors are swallowed, and the sheet reference is released in the finally block.
        /// </summary>
        private void WriteLine<T>(List<T> data, int row, bool callAutoFit = true)
        {
            Worksheet currentSheet = null;
            try
            {
                currentSheet = ExcelApp.ActiveSheet as Worksheet;
                for (int col = 1; col <= data.Count; col++)
                {
                    Range currentRange = currentSheet.Cells[row, col] as Range;
                    if (currentRange != null)
                    {
                        // Excel columns are 1-based while the list is 0-based, hence col - 1.
                        currentRange.Value = data[col - 1];
                        if (Marshal.IsComObject(currentRange)) Marshal.ReleaseComObject(currentRange);
                    }
                }
                // AutoFit runs over all columns once the whole row has been written.
                if (callAutoFit)
                    currentSheet.Columns.AutoFit();
            }
            catch (System.Exception) { }
            finally
            {
                // We need to remove our instances of Excel or they will just continue
                // to hang around even after Excel has been closed causing orphaned Excel
                // processes to hang around in Task Manager
                if (currentSheet != null)
                    if (Marshal.IsComObject(currentSheet)) Marshal.ReleaseComObject(currentSheet);
            }
        }

        /// <summary>
        /// On an empty sheet the header goes to row 1 and the data to row 2. The next call finds
        /// row 3 free and the header already present, so only the data is written at row 3.
        /// </summary>
        private void WriteLineWithHeader<T>(List<T> data, List<string> header)
        {
            int row = GetNextFreeLine();
            //  Do not write the header for each data line, only when the header is not already there
            if (!SheetHasHeaders(header))
            {
                WriteLine(header, row);
                row++;
            }
            WriteLine(data, row);
        }

        /// <summary>
        /// Writes the strings into the first free line in the current worksheet
        /// </summary>
        private void AddCommand<T>(List<T> command)
        {
            // Inserting while a cell is being edited would fail, so the guard stops first and
            // tells the user to leave edit mode.
            if (ExcelIsInEditMode())
            {
                XtraMessageBox.Show("You cannot insert Melletra commands while editing a cell.  Please press 'Enter' or 'ESC' to exit Edit Mode and try again.", "Cannot Insert Commands", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Every inserted command is placed under the seven-column command header.
            WriteLineWithHeader(command, _headers);
        }

        private void AddResult(Domain.ContentCommand result)
        {
            // The command's object list becomes one row under the nine-column result header.
            WriteLineWithHeader(result.ToObjectList(), _resultHeaders);
        }

        /// <summary>
        /// The as-cast gives null for a non-worksheet active sheet, in which case reading Name
        /// throws and the exception reaches the caller.
        /// </summary>
        private string GetCurrentSheetName()
        {
            string result = null;
            Worksheet currentSheet = null;
            try
            {
                currentSheet = ExcelApp.ActiveSheet as Worksheet;
                result = currentSheet.Name;
            }
            finally
            {
                // We need to remove our instances of Excel or they will just continue
                // to hang around even after Excel has been closed causing orphaned Excel
                // processes to hang around in Task Manager
                if (currentSheet != null)
                    if (Marshal.IsComObject(currentSheet)) Marshal.ReleaseComObject(currentSheet);
            }
            return result;
        }

        /// <summary>
        /// Searches the active workbook by exact, case-sensitive name; non-matching sheets are
        /// released as the loop passes them, and the match is returned unreleased for the caller to
        /// own. Returns null when there is no match.
        /// </summary>
        private Worksheet GetWorksheet(string name)
        {
            Worksheet result = null;
            Sheets sheets = null;

            try
            {
                sheets = ((Microsoft.Office.Interop.Excel._Workbook)ExcelApp.ActiveWorkbook).Sheets;

                foreach (Worksheet sheet in sheets)
                {
                    if (sheet.Name == name)
                    {
                        result = sheet;
                        break;
                    }

                    // We need to remove our instances of Excel or they will just continue
                    // to hang around even after Excel has been closed causing orphaned Excel
                    // processes to hang around in Task Manager
                    if (Marshal.IsComObject(sheet)) Marshal.ReleaseComObject(sheet);
                }
            }
            finally
            {
                // We need to remove our instances of Excel or they will just continue
                // to hang around even after Excel has been closed causing orphaned Excel
                // processes to hang around in Task Manager
                if (sheets != null)
                    if (Marshal.IsComObject(sheets)) Marshal.ReleaseComObject(sheets);
            }

            return result;
        }

        /// <summary>
        /// Probes suffixed names until one is free; for example, if "Users" and "Users (1)" both
        /// exist, it returns "Users (2)".
        /// </summary>
        private string NextAvailableSheetName(string sheetName)
        {
            Worksheet currentSheet = GetWorksheet(sheetName);
            if (currentSheet == null)
                return sheetName;

            string newName = sheetName;
            int index = 1;

            while (currentSheet != null)
            {
                newName = string.Format("{0} ({1})", sheetName, index);
                currentSheet = GetWorksheet(newName);
                index++;
            }
            return newName;
        }

        /// <summary>
        /// Returns an existing sheet with that name, or appends a new one at the end and names it.
        /// On failure it shows the error and returns whatever reference was obtained, which may be
        /// null.
        /// </summary>
        private Worksheet CreateOrFetchWorksheet(string name)
        {
            Worksheet result = GetWorksheet(name);
            if (result != null)
                return result;

            Sheets sheets = null;
            try
            {
                sheets = ((Microsoft.Office.Interop.Excel._Workbook)ExcelApp.ActiveWorkbook).Sheets;
                // The last sheet is passed as the After argument, so the new sheet is placed after
                // every existing sheet.
                result = sheets.Add(Type.Missing, ((Microsoft.Office.Interop.Excel._Workbook)ExcelApp.ActiveWorkbook).Sheets[((Microsoft.Office.Interop.Excel._Workbook)ExcelApp.ActiveWorkbook).Sheets.Count], Type.Missing, Type.Missing) as Worksheet;

                if (result != null)
                    result.Name = name;
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show(string.Format("There was an error creating worksheet {0}{1}{2}", name, Environment.NewLine, ex.Message), "ERROR!", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // We need to remove our instances of Excel or they will just continue
                // to hang around even after Excel has been closed causing orphaned Excel
                // processes to hang around in Task Manager
                if (sheets != null)
                    if (Marshal.IsComObject(sheets)) Marshal.ReleaseComObject(sheets);
            }

            return result;
        }
        /// <summary>
        /// This method returns true if the Excel App is in edit mode.
        /// </summary>
        private bool ExcelIsInEditMode()
        {
            // get value of cursor object now
            XlMousePointer cursor = ExcelApp.Cursor;

            // Escape mode is disabled by setting Interactive to false,
            // but this also changes the cursor so we fix it here:
            // assigning to this property gives error when Excel is in edit mode              
            if (!ExcelApp.Interactive)
            {
                // It returns here before probing, because the probe below always leaves
                // Interactive set to true.
                return false; // not in edit mode        
            }
            try
            {
                // The false-then-true toggle leaves Interactive as it was found whenever no
                // exception occurs.
                ExcelApp.Interactive = false;
                ExcelApp.Interactive = true;
            }

            catch (Exception)
            {
                return true; // in edit mode          
            }
            // we reach this row if the cursor shape changed and          
            // in this case we exit edit mode also and we set back         
            // the shape of the cursor to what it's before            
            finally
            {
                ExcelApp.Cursor = cursor;
            }
            return false; // not in edit mode     
        }

        #endregion
        #region Publication Groups

        /// <summary>
        /// Starts a migration export of the three fixed publication-group items with a confirmation
        /// prompt; errors are shown with the inner exception's message when there is one.
        /// </summary>
        void migrationExportDataButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            if (ExcelIsInEditMode())
            {
                XtraMessageBox.Show("You cannot export Sylatra data while editing a cell.  Please press 'Enter' or 'ESC' to exit Edit Mode and try again.", "Cannot Execute Commands", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            var exporter = DataExporter.GetInstance();

            // Each exported file comes back through ExportDataComplete and is loaded into its own
            // new sheet.
            exporter.ExportDataComplete += new DataExporter.ExportDataCompleteEventHandler(ExportDataComplete);

            try
            {
                using (var dlg = new Controls.ProgressDlg(exporter, true, null, true))
                {
                    dlg.Size = new System.Drawing.Size(580, 250);
                    exporter.Initialize(dlg, GetListOfSelectedData(), "Are you sure you want to begin migration this data from Melletra?", DataExporter.ProcessingType.Migrate);
                    dlg.ShowDialog(GetExcelAsWindow());
                }
            }
            catch (Exception ex)
            {
                string reason = null;
                if (ex.InnerException != null) { reason = ex.InnerException.Message; }else { reason = ex.Message; }

                XtraMessageBox.Show(string.Format("There was a problem exporting the Melletra Data.{0}{1}", Environment.NewLine, reason), "ERROR!", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Tries the same five header layouts, in the same order, as CommandsButton_OnClick.
        /// </summary>
        void migrateExecuteButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            List<List<string>> headers = new List<List<string>>();

            //  Cards and Pages Commands Header
            headers.Add(_headers);
            //  Share Page Command Header
            headers.Add(Domain.ContentCommand.SharePageCommandHeader);
            //  Delete Publication Header
            headers.Add(Domain.ContentCommand.DeletePublicationGroupCommandHeader);
            //  PDP Management Header
            headers.Add(Domain.ContentCommand.UpdatePDPPolicyCommandHeader);
            //  Delete PDP Policy Header
            headers.Add(Domain.ContentCommand.DeletePDPPolicyCommandHeader);

            HandleCommandExecuter(headers);
        }

        void ManagePDPButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            // Writes the PDP policy template under its own header rather than the command header,
            // without the edit-mode guard that AddCommand applies.
            WriteLineWithHeader(Domain.ContentCommand.UpdatePDPPolicyCommand, Domain.ContentCommand.UpdatePDPPolicyCommandHeader);
        }
        #endregion
    }
}
