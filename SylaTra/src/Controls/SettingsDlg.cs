/*
 * Shows two check boxes that start from a MitaLorSettings instance created with the form. On OK,
 * the handler copies both check states back into that instance and calls Save. The OK button's
 * DialogResult closes the dialog only after its Click handler has run, so the settings are saved
 * before ShowDialog returns OK. Cancel, Escape or the close box skip the handler and leave the
 * stored settings unchanged.
 */
using System.Drawing;
using System.Windows.Forms;
using SylaTra.Domain;

namespace SylaTra.Controls
{
    /// <summary>
    /// Turns the Insert Commands and Feature Migration ribbon groups on or off; OK saves both flags.
    /// </summary>
    public class SettingsDlg : Form
    {
        /// <summary>
        /// Settings are read once, when the form is built; later changes made elsewhere are not
        /// picked up while the dialog is open.
        /// </summary>
        private readonly MitaLorSettings _settings = new MitaLorSettings();
        private readonly CheckBox _commandsCheckBox;
        private readonly CheckBox _migrationCheckBox;

        public SettingsDlg()
        {
            this.Text = "SylaTra Settings";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new Size(360, 120);

            this._commandsCheckBox = new CheckBox { Text = "Enable Melletra commands", Location = new Point(12, 12), AutoSize = true, Checked = this._settings.AdminCommandsEnabled };
            this._migrationCheckBox = new CheckBox { Text = "Enable feature migration", Location = new Point(12, 40), AutoSize = true, Checked = this._settings.AdminMigrationEnabled };
            var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(192, 82) };
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(273, 82) };
            // Only the OK path writes, and both flags are saved together from the boxes' current
            // states, even if only one was changed.
            okButton.Click += (s, e) =>
            {
                this._settings.AdminCommandsEnabled = this._commandsCheckBox.Checked;
                this._settings.AdminMigrationEnabled = this._migrationCheckBox.Checked;
                this._settings.Save();
            };
            this.Controls.AddRange(new Control[] { this._commandsCheckBox, this._migrationCheckBox, okButton, cancelButton });
            // Enter triggers OK and therefore saves; Escape maps to Cancel, which saves nothing.
            this.AcceptButton = okButton;
            this.CancelButton = cancelButton;
        }
    }
}
