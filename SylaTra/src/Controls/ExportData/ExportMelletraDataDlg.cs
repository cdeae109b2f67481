using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SylaTra.Domain;
using SylaTra.Domain.Exporters;
using SylaTra.Utilities;
using Excel = Microsoft.Office.Interop.Excel;

namespace SylaTra.Controls.ExportData
{
    /// <summary>
    /// Picks a saved connection and the data to export, then runs DataExporter in a ProgressDlg.
    /// When the active worksheet is an exported Users sheet it also offers to push its edits back.
    /// </summary>
    public class ExportMelletraDataDlg : Form
    {
        /// <summary>
        /// These names are shown in this order and passed to the exporter unchanged as the checked
        /// strings.
        /// </summary>
        private static readonly string[] DataTypes =
        {
            DataExporter.User, DataExporter.Groups, DataExporter.GroupDetails, DataExporter.DataSet,
            DataExporter.DataSetHistory, DataExporter.Card, DataExporter.CardDataSetDetails, DataExporter.Page,
            DataExporter.PageCardDetails, DataExporter.PageUsersDetails, DataExporter.DataFlow,
            DataExporter.DataFlowDetails, DataExporter.PublicationGroups, DataExporter.BeastModes,
            DataExporter.PdpPolicies, DataExporter.PdpPoliciesExpanded
        };

        private readonly ComboBox _instanceComboBox;
        private readonly CheckedListBox _dataTypesListBox;
        private readonly Excel._Application _excelApp;
        private readonly string _exportType;

        /// <summary>
        /// Raised only for exports; a push of edits does not forward completion.
        /// </summary>
        public event DataExporter.ExportDataCompleteEventHandler OnExportDataComplete;

        /// <param name="instance">The connection preselected, or null for the default one.</param>
        public ExportMelletraDataDlg(IWin32Window owner, string instance)
        {
            this.Text = "Export SylaTra Data";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new Size(420, 420);

            var connectionLabel = new Label { Text = "Connection:", Location = new Point(12, 15), AutoSize = true };
            this._instanceComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(100, 12), Width = 308 };
            var dataLabel = new Label { Text = "Data to export:", Location = new Point(12, 48), AutoSize = true };
            this._dataTypesListBox = new CheckedListBox { Location = new Point(12, 68), Size = new Size(396, 300), CheckOnClick = true };
            this._dataTypesListBox.Items.AddRange(DataTypes);
            var pushButton = new Button { Text = "Push Edits", Location = new Point(12, 382), AutoSize = true, Visible = false };
            var exportButton = new Button { Text = "Export", Location = new Point(252, 382) };
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(333, 382) };
            pushButton.Click += (s, e) => this.PushEdits();
            exportButton.Click += (s, e) => this.Export();
            this.Controls.AddRange(new Control[] { connectionLabel, this._instanceComboBox, dataLabel, this._dataTypesListBox, pushButton, exportButton, cancelButton });
            this.AcceptButton = exportButton;
            this.CancelButton = cancelButton;

            // The list must be filled before the preselected name is applied, so that the name can
            // be matched against its items.
            MelletraConnectionDlg.LoadInstances(this._instanceComboBox);
            if (instance != null)
            {
                this._instanceComboBox.SelectedItem = instance;
            }

            // A worksheet written by an export carries the exporter's type name (ExportType).
            this._excelApp = SylaTraModule.CurrentInstance != null ? SylaTraModule.CurrentInstance.ExcelApp : null;
            // With no Excel application the push button stays hidden and _exportType stays null.
            if (this._excelApp != null)
            {
                this._exportType = ExcelProperties.GetProperty(this._excelApp, ExcelProperties.Property.ExportType);
                // Only a sheet written by UserExporter can have its edits pushed back.
                pushButton.Visible = this._exportType == typeof(UserExporter).FullName;
            }
        }

        private string Instance
        {
            // Null when no connection is selected.
            get { return this._instanceComboBox.SelectedItem as string; }
        }

        private void Export()
        {
            // The checked names, in list order.
            var selectedDataSets = this._dataTypesListBox.CheckedItems.Cast<string>().ToList();
            if (string.IsNullOrEmpty(this.Instance) || selectedDataSets.Count == 0)
            {
                MessageBox.Show(this, "Please select a connection and at least one type of data to export.", "Export SylaTra Data", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            var exporter = DataExporter.GetInstance();
            exporter.Instance = this.Instance;
            // Forwards the exporter's completion to this dialog's own subscribers.
            exporter.ExportDataComplete += (sender, e, exporters) => this.OnExportDataComplete?.Invoke(sender, e, exporters);
            this.RunInProgressDlg(exporter, selectedDataSets, string.Format("Are you sure you want to export this data from '{0}'?", this.Instance), DataExporter.ProcessingType.Export);
        }

        private void PushEdits()
        {
            if (string.IsNullOrEmpty(this.Instance))
            {
                MessageBox.Show(this, "Please select a connection.", "Export SylaTra Data", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // _excelApp is not null here, because the button is visible only when it was found.
            var worksheet = (Excel.Worksheet)this._excelApp.ActiveSheet;
            var exporter = DataExporter.GetInstance();
            exporter.Instance = this.Instance;
            exporter.ExcelApp = this._excelApp;
            exporter.Worksheet = worksheet;
            // A type name without an assembly resolves only from the calling assembly or the core
            // library; otherwise GetType returns null.
            exporter.DataHandler = Type.GetType(this._exportType);
            // An update works from the worksheet, so no data types are passed.
            this.RunInProgressDlg(exporter, null, string.Format("Are you sure you want to push the edits on worksheet '{0}' to '{1}'?", worksheet.Name, this.Instance), DataExporter.ProcessingType.Update);
        }

        private void RunInProgressDlg(DataExporter exporter, System.Collections.Generic.List<string> selectedDataSets, string message, DataExporter.ProcessingType processingType)
        {
            using (var dlg = new ProgressDlg(exporter, false, null, true))
            {
                // The exporter receives the dialog, data types and confirmation message before the
                // dialog is shown.
                exporter.Initialize(dlg, selectedDataSets, message, processingType);
                dlg.ShowDialog(this);
            }
            // This dialog closes with OK as soon as the progress dialog returns.
            this.DialogResult = DialogResult.OK;
        }
    }
}
