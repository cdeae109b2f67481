using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Melletra.DotNetCore.CheckForNewerVersion.Domain;
using Melletra.DotNetCore.CheckForNewerVersion.Utilities;
using static Melletra.DotNetCore.Utility.Constants;

namespace Melletra.DotNetCore.CheckForNewerVersion.Controls
{
    /// <summary>
    /// Tells the user a newer version is available: Download opens the setup file, "Don't remind
    /// me" stops the notice for this version, Later just closes.
    /// </summary>
    public class CheckForNewerVersionDlg : Form
    {
        public CheckForNewerVersionDlg(Product product, string applicationDescription, string newVersionUrl, string setupFileUrl, Version localVersion, CurrentVersion currentVersion)
        {
            this.Text = applicationDescription;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new Size(420, 130);

            var label = new Label
            {
                Text = string.Format("A newer version of {0} is available.{1}Installed version: {2}{1}New version: {3}", applicationDescription, Environment.NewLine, localVersion, currentVersion.Version),
                Location = new Point(12, 12),
                Size = new Size(396, 60)
            };
            // Each button's DialogResult closes the dialog after its Click handler runs, so the
            // caller reads OK, Ignore or Cancel from ShowDialog.
            var downloadButton = new Button { Text = "Download", DialogResult = DialogResult.OK, Location = new Point(12, 90), AutoSize = true };
            var dontRemindButton = new Button { Text = "Don't remind me", DialogResult = DialogResult.Ignore, Location = new Point(180, 90), AutoSize = true };
            var laterButton = new Button { Text = "Later", DialogResult = DialogResult.Cancel, Location = new Point(333, 90) };
            downloadButton.Click += (s, e) => Process.Start(setupFileUrl);
            // Stores this version per product, so NotifyUserOfUpdate returns false for it; a later
            // version on the feed is shown again.
            dontRemindButton.Click += (s, e) => VersionUtility.DontRemindForVersion(currentVersion, product);
            this.Controls.AddRange(new Control[] { label, downloadButton, dontRemindButton, laterButton });
            // Escape acts as Later.
            this.CancelButton = laterButton;
        }
    }
}
