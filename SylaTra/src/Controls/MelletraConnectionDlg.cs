/*
 * Builds a small modal picker listing the domains of the saved admin connections. It selects the
 * default connection's domain, or else the first entry. LoadInstances is internal and static, so
 * another form could fill its own ComboBox the same way; the constructor calls it last, once the
 * box exists. Instance reads and writes the box's selected domain string. The OK and Cancel
 * buttons carry DialogResult values, so pressing either closes the modal dialog with that result.
 */
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Melletra.DotNetCore.Connections.Helpers;
using static Melletra.DotNetCore.Utility.Constants;

namespace SylaTra.Controls
{
    /// <summary>
    /// Picks one of the add-in's saved connections; Instance is its domain. The saved connections
    /// are read when the dialog is built.
    /// </summary>
    public class MelletraConnectionDlg : Form
    {
        private readonly ComboBox _instanceComboBox;

        public MelletraConnectionDlg()
        {
            this.Text = "Select a Melletra Connection";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new Size(400, 100);

            var label = new Label { Text = "Connection:", Location = new Point(12, 15), AutoSize = true };
            // DropDownList stops typing, so Instance can only return a listed domain, or null when
            // nothing is selected.
            this._instanceComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(100, 12), Width = 288 };
            var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(232, 60) };
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(313, 60) };
            this.Controls.AddRange(new Control[] { label, this._instanceComboBox, okButton, cancelButton });
            this.AcceptButton = okButton;
            this.CancelButton = cancelButton;

            // Loading here means a caller setting Instance after construction overrides the
            // default selection made by LoadInstances.
            LoadInstances(this._instanceComboBox);
        }

        public string Instance
        {
            // The cast with as turns "no selection" into null rather than throwing.
            get { return this._instanceComboBox.SelectedItem as string; }
            set { this._instanceComboBox.SelectedItem = value; }
        }

        /// <summary>
        /// Fills the box with the domains of the saved connections and selects the default one.
        /// </summary>
        internal static void LoadInstances(ComboBox comboBox)
        {
            // Result blocks until the connection list for Product.Admin arrives; with
            // CancellationToken.None the call cannot be cancelled from here.
            var connections = AccountHelper.GetConnectionHelper().GetConnections(Product.Admin, CancellationToken.None).Result.Connections;
            // Clearing first lets LoadInstances be called again on a filled box without doubling
            // its entries.
            comboBox.Items.Clear();
            // AddRange takes objects, so each domain string is cast; two connections with the same
            // domain would show as two identical entries.
            comboBox.Items.AddRange(connections.Select(c => (object)c.Domain).ToArray());

            var defaultConnection = AccountHelper.GetConnectionHelper().GetDefaultConnection();
            // Without a default connection null is assigned, which leaves the choice to the
            // fallback below.
            comboBox.SelectedItem = defaultConnection != null ? defaultConnection.Domain : null;
            // Falls back to the first domain when nothing got selected; for example, three
            // connections and no default give index 0. An empty list leaves nothing selected, so
            // Instance stays null.
            if (comboBox.SelectedIndex < 0 && comboBox.Items.Count > 0)
            {
                comboBox.SelectedIndex = 0;
            }
        }
    }
}
